/*
 * Picks display labels for the 0% and 100% points from counts stored under keys 25 and 24. A
 * single entry gives one label, several entries give the other label, and an absent or
 * non-positive count gives the plain "0" or "100".
 */
using System.Collections.Generic;

namespace NormeRex.MatrixTransform.EditorControl.Helpers
{
    public static class TransformsSettingsHelper
    {
        /// <summary>
        ///     Gets the percentage values.
        /// </summary>
        public static void GetPercentageValues(
            Dictionary<int, int> groupNumsCountPerContainers,
            out string p0,
            out string p100)
        {
            var p0XmlLabelAvailableGroupNums = 25;
            var p100XmlLabelAvailableGroupNums = 24;

            // For example, {25: 1, 24: 3} gives p0 "NSB" and p100 "B01", while an empty dictionary
            // gives "0" and "100". A null dictionary throws.
            p0 = groupNumsCountPerContainers.ContainsKey(p0XmlLabelAvailableGroupNums)
                ? groupNumsCountPerContainers[p0XmlLabelAvailableGroupNums] > 0
                    ? groupNumsCountPerContainers[p0XmlLabelAvailableGroupNums] == 1
                        ? "NSB"
                        : "NSB1"
                    : "0"
                : "0";

            p100 = groupNumsCountPerContainers.ContainsKey(p100XmlLabelAvailableGroupNums)
                ? groupNumsCountPerContainers[p100XmlLabelAvailableGroupNums] > 0
                    ? groupNumsCountPerContainers[p100XmlLabelAvailableGroupNums] == 1
                        ? "B0"
                        : "B01"
                    : "100"
                : "100";
        }
    }
}
