#region Using directives ///////////////////////////////////////////////////////////////////////////////////

using System;
using System.Globalization;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls;

#endregion

namespace NormeRex.Desktop.LayoutGrid.Helpers
{
    /// <summary>
    /// The doses a dose response curves transform gives each position, as the dose editor (<see cref="ParamLayoutControl"/>)
    /// shows them: the counterpart of <see cref="DRCUncommonDosesHelper"/>, which keeps of them only what differs from
    /// the common doses.
    /// </summary>
    public static class DRCSerializer
    {
        /// <summary>
        /// The common doses laid out on each container's sample groups of the given types, with the saved uncommon doses
        /// put in their 1-based positions. With more than one container the editor's containers are the one shared by all
        /// plates (Num -1; the plates' doses where they agree, else 0) at index 0 and plate n (Num n) at index n; with one
        /// container, that container (Num 1). The shared container is used only when it was saved with the settings.
        /// Null without a layout or containers.
        /// </summary>
        public static DosesData GetDosesData(NormeRex.Data.Layout.LayoutDetails.Layout layout, Containers<double> containers,
                                             UncommonDosesSettingsData uncommonDoses, int[] types, double[] commonDoses)
        {
            if (layout == null || containers == null)
                return null;

            var containersDefault = MatrixTransformAnalysisExtensions.GetDefaultDoseContainers(layout, containers, types, commonDoses);
            var isMultipleContainer = containersDefault.Count > 1;
            var shownContainers = isMultipleContainer
                                      ? new Containers<double>(containersDefault.MergeContainers().Concat(containersDefault))
                                      : containersDefault;

            var savedContainers = uncommonDoses?.Container ?? Array.Empty<UncommonDosesSettingsDataContainer>();
            foreach (var savedContainer in savedContainers)
            {
                var index = isMultipleContainer
                                ? savedContainer.Num == -1 ? 0 : savedContainer.Num
                                : savedContainer.Num == 1 ? 0 : -1;
                if (index < 0 || index >= shownContainers.Count)
                    continue;

                var matrix = (Matrix1D<double>)shownContainers[index][0];
                foreach (var dose in savedContainer.Dose ?? Array.Empty<UncommonDosesSettingsDataContainerDose>())
                {
                    // Positions past the matrix (a smaller layout since) are passed over.
                    foreach (var position in CsvFormatter.ReadCsvToInts(dose.Positions, CultureInfo.InvariantCulture).Where(p => p >= 1 && p <= matrix.Count))
                        matrix[position - 1] = new Position1D<double>(dose.Value);
                }
            }

            var useCommonContainer = uncommonDoses?.UseCommonContainer == true
                                  && (!isMultipleContainer || savedContainers.Any(c => c.Num == -1));
            return new DosesData(shownContainers, useCommonContainer, commonDoses);
        }
    }
}
