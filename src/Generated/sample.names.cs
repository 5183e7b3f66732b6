using System;
using NormeRex.Analysis.SampleTable;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace Generated
{
    /// <summary>
    /// Builds the sample name column, with optional icon and colour, for one z container.
    /// </summary>
    class SampleNameColumn : ColumnBuilderBase<SampleColumn>
    {
        public SampleNameColumn(ColumnBuilderContext builderContext, SampleColumn columnData, int zContainerIndex)
            : base(builderContext, columnData, zContainerIndex)
        {

        }

        protected override string DefaultColumnName
        {
            get
            {
                return "Sample";
            }
        }

        /// <summary>
        /// A custom column name switches the header to text formatting; with no name the base
        /// header is kept as is.
        /// </summary>
        public override SampleTableData.Header GetHeader()
        {
            var header = base.GetHeader();

            //the default value for the header is 'Sample'
            //if we do not have a column name set, just use the default value
            if (!String.IsNullOrEmpty(Column.Name))
                SetTextHeaderStyle(header);

            return header;
        }

        private static void SetTextHeaderStyle(SampleTableData.Header header)
        {
            //override the formatting applied in the base implementation for numerical content
            //and use a text based format instead
            header.FormatAsText = true;
            header.AutoFit = true;
        }

        public override CellProperties BuildCell(ISampleReference sample)
        {
            if (sample == null)
                throw new ArgumentNullException("sample");

            //check if there is a sample name, if not use the baseline implementation by calling out to the context
            var name = sample.Name ?? GetSampleName(sample.Sample) ;
            var data = new Cell(name, false)
            {
                //only apply the icon style if icons are to be included
                HasSampleIcon = Column.IncludeIcons,

                //resolve color
                SampleIconColor = sample.Color ?? this.GeneratorContext.GetLayout().GetSampleColor(sample.Sample),

                //set icon
                SampleIconType = Column.IconType
            };

            //build properties object
            return CellProperties.GetPredefined(data);
        }

        #region sample name deduction
        private string GetSampleName(SampleInfo sample)
        {
            //we only want to use the container id if needed
            var useContainerId = UseContainerId(sample);

            return GeneratorContext.GetLayout().GetSampleName(
                sample, useContainerId, 
                ZContainerIndex, GeneratorContext.GetUsePlexContainers(),
                GeneratorContext.SampleIdsDataCollection );
        }

        /// <summary>
        /// The choice follows the column's group numbering setting; any unlisted setting leaves the
        /// container id out.
        /// </summary>
        private bool UseContainerId(SampleInfo sample)
        {
            // More than one unique sample of this type in the container counts as replicate groups
            // being present.
            var duplicateReplicateGroupsExist = GetDupeSampleGroupsCountInZPlate(sample) > 1;

            //determine the logic for populating the value of the container id
            switch (Column.GroupNumbers)
            {

                //true == use the container_id for non-replicates, the replicate_id should never be populated for samples
                //this is a workaround and assumes that all sample items have been loaded (e.g. all sample groups exist)
                case SampleGroupNumbers.UseGroupsUnlessFewerThanTwo:

                    //we do not want to use the container id in the following scenario:
                    //the current sample item is a non-replicate AND there are replicate groups present
                    //the effect of this is that non-replicates will be labelled 1 – 10 and replicates will be
                    //labelled 1.1, 1.2
                    return !duplicateReplicateGroupsExist;

                //never == never use the container add the container_id for this column
                case SampleGroupNumbers.IgnoreGroups:
                    return false;

                //all == always use the container_id for this column
                case SampleGroupNumbers.Include:
                    return true;

                default:
                    return false;
            }

        }

        /// <summary>
        /// Counts the unique samples sharing this sample's type id in the container at
        /// ZContainerIndex.
        /// </summary>
        private int GetDupeSampleGroupsCountInZPlate(SampleInfo sample)
        {
            var correspondingContainer = GeneratorContext.GetLayout()
                                            .GetCorrespondingContainer(ZContainerIndex);

            var groupCount = correspondingContainer.GetOrderedUniqueSamples(sample.TypeId).Count;

            return groupCount;
        }
        #endregion
    }
}
