using System;
using System.Linq;
using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Layout
{
    public static partial class LayoutDetailsFactory
    {
        /// <summary>
        /// Factory method for creating an instance of LayoutDetails.Layout based on user defined layout from an assay run.
        /// </summary>
        /// <param name="assay">The source data assay</param>
        /// <param name="assayRunDetails">An assay run associated with the specified assay</param>
        /// <returns>New instance of LayoutDetails.Layout</returns>
        public static LayoutDetails.Layout FromAssayData(assay assay, AssayRunDetails assayRunDetails)
        {
            var userLayout = UserLayoutHelpers.GetUserLayout(assayRunDetails, assay);
            return ToLayoutDetails(userLayout, 0);
        }

        /// <summary>
        /// Factory method for converting a UserLayoutType XML element into instance of LayoutDetails.BaseLayout-derived class.
        /// </summary>
        /// <param name="userLayout">A default user layout to be converted into LayoutDetails.BaseLayout-derived class.</param>
        /// <param name="layoutCount">Optional count of layouts created.</param>
        /// <returns>New instance of LayoutDetails.BaseLayout-derived class.</returns>
        public static LayoutDetails.BaseLayout ToLayoutDetailsBase(this UserLayoutType userLayout, int layoutCount = 0)
        {
            // Type is used only when TypeSpecified is set, so a layout without an explicit type
            // always takes the plate path, whatever Type's default value is.
            if (userLayout.TypeSpecified && userLayout.Type == LayoutType.Rack)
                return userLayout.ToLayoutDetailsRack();

            return userLayout.ToLayoutDetails(layoutCount);
        }

        /// <summary>
        /// Factory method for converting a UserLayoutType XML element into instance of LayoutDetails.RackLayout.
        /// </summary>
        /// <param name="userLayout">A default user layout to be converted into LayoutDetails.RackLayout.</param>
        /// <returns>New instance of LayoutDetails.RackLayout.</returns>
        public static LayoutDetails.RackLayout ToLayoutDetailsRack(this UserLayoutType userLayout)
        {
            if (userLayout == null) throw new ArgumentNullException(nameof(userLayout));

            var lstSampleInfo = new List<LayoutDetails.RackSampleInfo>();

            // Items and ItemsElementName are parallel arrays, so index i in both describes the
            // same group; a Dynamic group marks every replicate of its samples as dynamic.
            for (var i = 0; i < userLayout.GroupSequence.Items.Length; i++)
            {
                var sampleGroupSequenceSamples = userLayout.GroupSequence.Items[i].Sample;
                for (var j = 0; j < sampleGroupSequenceSamples.Length; j++)
                {
                    var sample = sampleGroupSequenceSamples[j];
                    // Each sample expands into Replicates consecutive entries; zero replicates
                    // adds none.
                    for (var k = 0; k < sample.Replicates; k++)
                        lstSampleInfo.Add(new LayoutDetails.RackSampleInfo(
                            sample.TypeId,
                            sample.Group,
                            userLayout.GroupSequence.ItemsElementName[i] == ItemsChoiceType.DynamicSample));
                }
            }

            // Rounds the count up to whole rows, e.g. 10 entries at width 4 gives ceil(2.5) = 3
            // rows, so 12 entries. Decimal division avoids integer truncation, a width of zero
            // throws DivideByZeroException, and an empty list stays empty.
            var rackLength = (int)Math.Ceiling((decimal)lstSampleInfo.Count / userLayout.LayoutDimensions.Width) * userLayout.LayoutDimensions.Width;

            // Pads the last row with unused, non-dynamic entries in group 0.
            for (var i = lstSampleInfo.Count; i < rackLength; i++)
                lstSampleInfo.Add(new LayoutDetails.RackSampleInfo(LayoutDetails.UnusedType, 0, false));

            return new LayoutDetails.RackLayout(userLayout.SampleTypes, userLayout.LayoutDimensions.Width, lstSampleInfo);
        }

        private static bool HasMultiLayouts(UserLayoutType userLayout)
        {
            // True only when MultiLayout is non-null and has at least one element.
            return userLayout.MultiLayout?.Any() == true;
        }

        private static LayoutDetails.Container AddContainerFromLayout(UserLayoutType userLayout, UserLayoutTypeSingleLayoutLightLayoutPos[] passedLayout)
        {
            // Full grid size; positions are placed in their given order only when the count
            // matches exactly.
            var expectedLength = userLayout.LayoutDimensions.Height * userLayout.LayoutDimensions.Width;

            // default logic
            if (passedLayout.Length == expectedLength)
                return new LayoutDetails.Container(passedLayout.Select(l => new LayoutDetails.SampleInfo(l)).ToList());

            // Otherwise every cell starts unused and each position goes to its 1-based Id. An Id
            // of 0 or beyond Height*Width throws IndexOutOfRangeException, and a repeated Id keeps
            // the later position.
            var convertedLayout = new LayoutDetails.SampleInfo[expectedLength];
            for (int i = 0; i < expectedLength; i++)
                convertedLayout[i] = new LayoutDetails.SampleInfo(LayoutDetails.UnusedType, 0, null);

            foreach (var pos in passedLayout)
                convertedLayout[pos.Id - 1] = new LayoutDetails.SampleInfo(pos);

            return new LayoutDetails.Container(convertedLayout.ToList());
        }

        private static LayoutDetails.Container AddContainerFromLayout(UserLayoutType userLayout, UserLayoutTypeLayoutPositionsLayoutPos[] passedLayout, int? useCurveType, int? useCurveContainer)
        {
            var expectedLength = userLayout.LayoutDimensions.Height * userLayout.LayoutDimensions.Width;

            // default logic
            if (passedLayout.Length == expectedLength)
                return new LayoutDetails.Container(passedLayout.Select(l => new LayoutDetails.SampleInfo(l)).ToList())
                {
                    // Curve settings are attached on both paths, so they survive the sparse
                    // conversion.
                    UseCurveType = useCurveType,
                    UseCurveContainer = useCurveContainer
                };

            var convertedLayout = new LayoutDetails.SampleInfo[expectedLength];
            for (int i = 0; i < expectedLength; i++)
                convertedLayout[i] = new LayoutDetails.SampleInfo(LayoutDetails.UnusedType, 0, null);

            foreach (var pos in passedLayout)
                convertedLayout[pos.Id - 1] = new LayoutDetails.SampleInfo(pos);

            return new LayoutDetails.Container(convertedLayout.ToList())
            {
                UseCurveType = useCurveType,
                UseCurveContainer = useCurveContainer
            };
        }

        /// <summary>
        /// Creates LayoutDetails.Layout of default layout (no samples) for specified dimensions and sample types.
        /// </summary>
        /// <param name="isRack">Whether or not to use a rack layout</param>
        /// <param name="width">Width of the layout</param>
        /// <param name="height">Height of the layout</param>
        /// <param name="typeId">Initial sample type of the layout</param>
        /// <param name="sampleTypes">Definition of sample type array that will be referenced by layout</param>
        /// <returns>LayoutDetails.Layout of default layout with countless of levels.</returns>
        public static LayoutDetails.BaseLayout CreateDefaultLayout(bool isRack, int width, int height, int typeId, SampleType[] sampleTypes)
        {
            if (isRack)
                return CreateDefaultLayoutRack(width, typeId, sampleTypes);
            
            return CreateDefaultLayoutPlate(width, height, typeId, sampleTypes);
        }

        /// <summary>
        /// Creates LayoutDetails.Layout of default layout (no samples) for specified dimensions and sample types.
        /// </summary>
        /// <param name="width">Width of the layout</param>
        /// <param name="height">Height of the layout</param>
        /// <param name="typeId">Initial sample type of the layout</param>
        /// <param name="sampleTypes">Definition of sample type array that will be referenced by layout</param>
        /// <returns>LayoutDetails.Layout of default layout with countless of levels.</returns>
        public static LayoutDetails.Layout CreateDefaultLayoutPlate(int width, int height, int typeId, SampleType[] sampleTypes)
        {
            var defaultAssaySamples = new List<LayoutDetails.SampleInfo>();
            // One entry per cell with the initial type, its second value running from 1, e.g.
            // width 12 by height 8 gives 96 entries numbered 1 to 96.
            for (int i = 0; i < width * height; i++)
                defaultAssaySamples.Add(new LayoutDetails.SampleInfo(typeId, i + 1, null));

            // A default plate has exactly one container.
            var defaultLayoutLevels = new List<LayoutDetails.Container>
            {
                new LayoutDetails.Container(defaultAssaySamples)
            };

            return new LayoutDetails.Layout(sampleTypes, width, height, defaultLayoutLevels, false);
        }

        /// <summary>
        /// Holds a single dynamic entry in group 1 whatever the width; unlike ToLayoutDetailsRack
        /// it is not padded to a full row.
        /// </summary>
        public static LayoutDetails.RackLayout CreateDefaultLayoutRack(int width, int typeId, SampleType[] sampleTypes)
        {
            var defaultAssaySamples = new List<LayoutDetails.RackSampleInfo>
            {
                new LayoutDetails.RackSampleInfo(typeId, 1, true)
            };

            return new LayoutDetails.RackLayout(sampleTypes, width, defaultAssaySamples);
        }
    }
}
