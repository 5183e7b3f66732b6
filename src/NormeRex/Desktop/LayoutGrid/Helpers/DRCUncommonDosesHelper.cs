/*
 * Builds uncommon-dose settings by comparing each editor container's dose matrix, position by
 * position, against the layout's default dose containers, and records every position whose dose
 * differs. The defaults come from GetDefaultDoseContainers. With several editor containers, the
 * first stands for all plates (numbered -1) and the rest for plates by index. Differing doses are
 * grouped per container into value entries that carry comma-separated 1-based positions. The
 * all-plates entry is kept only in all-plates mode or when the earlier settings already held one,
 * and UseCommonContainer follows the editor's mode.
 */
#region Using directives ///////////////////////////////////////////////////////////////////////////////////

using System.Linq;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

#endregion

namespace NormeRex.Desktop.LayoutGrid.Helpers
{
    public static class DRCUncommonDosesHelper
    {
        /// <summary>
        /// Builds a new settings object. uncommonDoses is only read, to check whether it already
        /// holds a container numbered -1; a null uncommonDoses or a null Container counts as having
        /// none.
        /// </summary>
        public static UncommonDosesSettingsData GetUncommonDosesSettingsData(ParamLayoutControl tableEditor,
                                                                             NormeRex.Data.Layout.LayoutDetails.Layout layout,
                                                                             Containers<double> containers, int[] types,
                                                                             UncommonDosesSettingsData uncommonDoses,
                                                                             double[] commonDoses)
        {
            // Defaults are indexed per plate below and merged for all plates. The first element of
            // each is cast to Matrix1D<double>, so both the defaults and the editor containers
            // must hold that type at index 0.
            var containersDefault = NormeRex.Data.MatrixTransformAnalysisExtensions.GetDefaultDoseContainers(layout, containers, types, commonDoses);

            var uncommonDosesSettingsData = new UncommonDosesSettingsData
                                            {
                                                Container = tableEditor.Containers.Select((c, i) =>
                                                {
                                                    // A single container is numbered 1. With several,
                                                    // index 0 becomes -1 and index i keeps i, so three
                                                    // containers give -1, 1, 2, and Num n reads default
                                                    // container n-1.
                                                    var containerNumber = tableEditor.Containers
                                                                         .Count > 1
                                                                            ? i == 0 ? -1 : i
                                                                            : 1;

                                                    var allPlatesContainer = containerNumber == -1;

                                                    var commonContainerExists = uncommonDoses?.Container != null
                                                                             && uncommonDoses.Container
                                                                                             .Any(cd => cd.Num == -1);

                                                    // compareScope is false only for the all-plates
                                                    // container in all-plates mode when no common
                                                    // container existed before. The first plate's data
                                                    // is then used instead, and Containers[1] exists
                                                    // whenever -1 was assigned.
                                                    var compareScope = !allPlatesContainer
                                                       || !tableEditor.IsAllPlatesMode
                                                       || commonContainerExists; //comparing All plates only if pmcscope

                                                    //get pmc submatrix from default containers for layout (plate n, Num n, is default n-1)
                                                    var defaultMatrix =
                                                        (Matrix1D<double>)(allPlatesContainer
                                                            ? containersDefault.MergeContainers()[0]
                                                            : containersDefault[containerNumber - 1])
                                                           [0];

                                                    //container data, or the first plate's data for a new common container
                                                    var currentMatrix = (Matrix1D<double>)(
                                                            compareScope
                                                                ? c
                                                                : tableEditor.Containers[1])
                                                       [0];

                                                    var uncommonSettingsData = new UncommonDosesSettingsDataContainer
                                                                               {
                                                                                   Num = containerNumber
                                                                               };

                                                    var uncommonDoseValuesList = new
                                                        System.Collections.Generic.List<UncommonDosesSettingsDataContainerDose>();

                                                    //find uncommon doses
                                                    for (var pos = 0;
                                                         pos < currentMatrix.NumPositions;
                                                         pos++)
                                                    {
                                                        // Only the first value at each position is compared.
                                                        // The default matrix is read at the same index, so
                                                        // it needs at least as many positions as the current
                                                        // matrix.
                                                        var currentDose = currentMatrix[pos][0].Value;

                                                        // The default comparison uses exact double Equals. A
                                                        // container identical to its defaults still yields
                                                        // an entry, but with an empty Dose array.
                                                        if (currentDose
                                                           .Equals(
                                                                defaultMatrix[pos][0].Value))
                                                            continue;

                                                        // A differing dose joins the first earlier entry
                                                        // that AreDosesEqual matches, and that entry keeps
                                                        // its original Value.
                                                        var uncommonDoseLikeOneOfPast =
                                                            uncommonDoseValuesList.FirstOrDefault(
                                                                ud =>
                                                                    ud.Value
                                                                      .AreDosesEqual(
                                                                          currentDose));

                                                        if (uncommonDoseLikeOneOfPast != null)
                                                        {
                                                            // Positions are 1-based. If indices 2 and 5 both
                                                            // hold 0.5 and differ from their defaults, the
                                                            // entry's Positions is "3,6".
                                                            uncommonDoseLikeOneOfPast.Positions +=
                                                                $",{pos + 1}";
                                                        }
                                                        else
                                                        {
                                                            uncommonDoseValuesList.Add(
                                                                new UncommonDosesSettingsDataContainerDose
                                                                {
                                                                    Value = currentDose,
                                                                    Positions = $"{pos + 1}"
                                                                });
                                                        }
                                                    }

                                                    if (allPlatesContainer && !commonContainerExists) //write down a new common container only in all plates mode
                                                    {
                                                        // compareScope was true here, so the all-plates
                                                        // container was already compared against the merged
                                                        // defaults. Outside all-plates mode that result is
                                                        // dropped by returning null, which the Where below
                                                        // filters out.
                                                        if (!tableEditor.IsAllPlatesMode)
                                                            return null;
                                                    }

                                                    // Dose entries are ordered by the first position at
                                                    // which each distinct value appeared.
                                                    uncommonSettingsData.Dose =
                                                        uncommonDoseValuesList.ToArray();

                                                    return uncommonSettingsData;
                                                }).Where(cd => cd != null)
                                                .ToArray(),
                                                UseCommonContainer = tableEditor.IsAllPlatesMode
                                            };

            // UseCommonContainer is set from the editor's mode alone, not from which containers
            // survived the filter.
            return uncommonDosesSettingsData;
        }
    }
}
