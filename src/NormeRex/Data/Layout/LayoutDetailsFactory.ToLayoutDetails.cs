using System;
using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Layout
{
    public static partial class LayoutDetailsFactory
    {
        /// <summary>
        /// Factory method for converting a UserLayoutType XML element into instance of LayoutDetails.Layout.
        /// </summary>
        /// <param name="userLayout">A default user layout to be converted into LayoutDetails.Layout.</param>
        /// <param name="layoutCount">Optional count of layouts created: when the user layout holds fewer
        /// layouts, its last one is repeated up to this count.</param>
        /// <returns>New instance of LayoutDetails.Layout, one container per layout.</returns>
        public static LayoutDetails.Layout ToLayoutDetails(this UserLayoutType userLayout, int layoutCount = 0)
        {
            if (userLayout == null) throw new ArgumentNullException(nameof(userLayout));

            var containers = new List<LayoutDetails.Container>();
            var isMultiple = HasMultiLayouts(userLayout);
            if (isMultiple)
            {
                // One container per multi layout entry, each keeping the curve it uses.
                foreach (var layoutPositions in userLayout.MultiLayout)
                {
                    containers.Add(AddContainerFromLayout(userLayout, layoutPositions.LayoutPos,
                        layoutPositions.UseCurveTypeSpecified ? layoutPositions.UseCurveType : null,
                        layoutPositions.UseCurveContainerSpecified ? layoutPositions.UseCurveContainer : null));
                }
            }
            else
            {
                containers.Add(AddContainerFromLayout(userLayout, userLayout.SingleLayoutLight.LayoutPositions));
            }

            while (containers.Count < layoutCount)
                containers.Add(LayoutDetails.Container.Copy(containers[containers.Count - 1]));

            return new LayoutDetails.Layout(userLayout.SampleTypes, userLayout.LayoutDimensions.Width,
                userLayout.LayoutDimensions.Height, containers, isMultiple);
        }
    }
}
