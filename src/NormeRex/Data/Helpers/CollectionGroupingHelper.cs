/*
 * Builds a readable description of which keys carry which non-default value, merging keys that sit
 * next to each other in a reference ordering into ranges. GetGroupedDictionary drops entries equal
 * to the default, groups the rest by value, and splits each group's keys into runs of consecutive
 * positions in fullConsecutiveList. GetUsageDescriptionText then writes one clause per value and
 * ends with the default value for all other keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NormeRex.Data.Helpers
{
    public static class CollectionGroupingHelper
    {
        public static string GroupValuesAndBuildDescription(Dictionary<string, string> valuesToGroup, string defaultValue,
            List<string> fullConsecutiveList, string descriptionText)
        {
            var gruopedValues = GetGroupedDictionary(valuesToGroup, defaultValue, fullConsecutiveList);
            return GetUsageDescriptionText(gruopedValues, descriptionText, defaultValue);
        }

        private static Dictionary<string, List<List<string>>> GetGroupedDictionary(Dictionary<string, string> valuesToGroup,
            string defaultValue, List<string> fullConsecutiveList)
        {
            var valuesToGroupFiltered = from kvp in valuesToGroup
                where kvp.Value != defaultValue
                select kvp;

            // Each tuple pairs a value with the keys that carry it, in the order the dictionary
            // yields them.
            var valuesToGroupFilteredAndGrouped = valuesToGroupFiltered.GroupBy(kvp => kvp.Value).Select(g => (g.Key, g.Select(kvp => kvp.Key).ToList()));

            var gruopedValues = new Dictionary<string, List<List<string>>>();
            foreach (var group in valuesToGroupFilteredAndGrouped)
            {
                // Entries whose value is null are left out of the description.
                if (group.Key == null)
                    continue;

                gruopedValues[group.Key] = new List<List<string>>();

                if (group.Item2.Count == 1)
                {
                    gruopedValues[group.Key].Add(new List<string> { group.Item2.First() });
                    continue;
                }

                int? lastValue = null;
                var currentList = new List<List<string>>();

                foreach (var item in group.Item2)
                {
                    var neighborInOriginalRange = fullConsecutiveList.IndexOf(item);

                    // A key extends the current run only when its position in fullConsecutiveList
                    // is exactly one past the previous key's; keys at positions 0, 1, 2, 4 give
                    // runs [0,1,2] and [4].
                    if (lastValue != null && neighborInOriginalRange == lastValue + 1)
                    {
                        currentList.Last().Add(item);
                        lastValue = neighborInOriginalRange;
                        continue;
                    }

                    currentList.Add(new List<string> { item });
                    lastValue = neighborInOriginalRange;
                }

                gruopedValues[group.Key] = currentList;
            }
            return gruopedValues;
        }

        private static string GetUsageDescriptionText(Dictionary<string, List<List<string>>> gruopedValues, string descriptionText, string valueFormatter)
        {

            var groupsTextList = new List<string>();
            foreach (var groupedValue in gruopedValues)
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.Append($"\"{groupedValue.Key}\" for");
                for (int i = 0; i < groupedValue.Value.Count; i++)
                {
                    bool isLastValue = i + 1 == groupedValue.Value.Count;
                    var group = groupedValue.Value[i];

                    // Runs of three or more print as a range, shorter ones as a list: runs [1,2,3]
                    // and [5] under value "A" give "\"A\" for 1 through 3, 5".
                    stringBuilder.Append(group.Count >= 3 ? $" {group.First()} through {group.Last()}" : $" {string.Join(", ", group)}");

                    if (!isLastValue)
                        stringBuilder.Append(",");
                }
                groupsTextList.Add(stringBuilder.ToString());
            }

            // With no non-default values, the text says the default covers all of them; otherwise
            // the clauses are joined with "; " before the default clause.
            return groupsTextList.Count > 0
                ? string.Join("; ", groupsTextList) +
                  $" and \"{valueFormatter}\" for other {descriptionText}"
                : $"\"{valueFormatter}\" for all {descriptionText}";
        }
    }
}
