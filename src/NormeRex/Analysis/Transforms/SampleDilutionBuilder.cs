/*
 * Supplies the dose values for a sample in one of two modes taken from the dose-response settings.
 * In group mode every sample gets the same array parsed from the Doses CSV text. In container mode
 * the constructor builds a one-dimensional dose matrix for the selected z container and overwrites
 * chosen entries from the uncommon-dose settings. Build then reads the sample's layout positions
 * from that matrix, so all setup happens once during construction.
 */
using System;
using System.Linq;

using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.Analysis.Transforms
{
    public class SampleDilutionBuilder
    {
        private readonly LayoutDetails.Layout _layout;
        private readonly Containers<Double> _containers;
        private readonly DoseResponseCurvesSettings _transformSettings;
        private readonly Int32 _zContainerIndex;

        /// <summary>
        /// Holds the parsed Doses CSV; in group mode Build returns this same array instance to
        /// every caller, so changing its contents changes every later result.
        /// </summary>
        private Double[] _dilutions;
        /// <summary>
        /// Set only in container mode and stays null in group mode.
        /// </summary>
        private Matrix1D<Double> _dilutionsMatrix;

        public SampleDilutionBuilder(LayoutDetails.Layout layout, Containers<Double> containers,
            DoseResponseCurvesSettings drcSettings, Int32 zContainerIndex)
        {
            _layout = layout ?? throw new ArgumentNullException("layout");
            _containers = containers ?? throw new ArgumentNullException("containers");
            _transformSettings = drcSettings ?? throw new ArgumentNullException("drcSettings");
            _zContainerIndex = zContainerIndex;
            _init();
        }

        private LayoutDetails.Layout Layout
        {
            get { return _layout; }
        }

        private Containers<Double> Containers
        {
            get { return _containers; }
        }

        private DoseResponseCurvesSettings TransformSettings
        {
            get { return _transformSettings; }
        }

        private Int32 ZContainerIndex
        {
            get { return _zContainerIndex; }
        }

        private Double[] Dilutions
        {
            get { return _dilutions; }
            set { _dilutions = value; }
        }

        private Matrix1D<Double> DilutionsMatrix
        {
            get { return _dilutionsMatrix; }
            set { _dilutionsMatrix = value; }
        }

        public Double[] Build(SampleInfo sample)
        {
            switch (TransformSettings.DoseBy)
            {
                case DoseResponseCurvesSettingsDoseBy.Group:
                    return Dilutions;
                case DoseResponseCurvesSettingsDoseBy.ByContainers:
                    return buildFromContainers(sample);
                default:
                    // Other DoseBy values are rejected here at call time, even though _init treats
                    // them like ByContainers and still builds the dose matrix.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void _init()
        {
            var containerTypeId = TransformSettings.Type.ReadCsvToInts();
            Dilutions = TransformSettings.Doses.ReadCsvToDoubles();
            if (TransformSettings.DoseBy == DoseResponseCurvesSettingsDoseBy.Group)
            {
                // Group mode needs only the flat dose list, so the container dose matrix is never
                // built.
                return;
            }

            var doseContainers = MatrixTransformAnalysisExtensions.GetDefaultDoseContainers(Layout, Containers, containerTypeId, Dilutions);
            // Only the first entry of this z container's default dose containers is kept, cast to
            // a one-dimensional matrix.
            DilutionsMatrix = (Matrix1D<Double>)doseContainers[ZContainerIndex][0];
            overwriteSelectedDilutions();
        }

        private void overwriteSelectedDilutions()
        {
            if (TransformSettings.UncommonDoses == null)
            {
                //if null DoseResponseCurvesSettingsUncommonDoses do nothing
                return;
            }

            UncommonDosesSettingsDataContainer container;
            if (TransformSettings.UncommonDoses.UseCommonContainer)
            {
                //use 'Common' container
                container =
                    TransformSettings.UncommonDoses.Container?.FirstOrDefault(u => u.Num == -1);
                if (container?.Dose != null && container.Dose.Any())
                {
                    //if container with Num = -1 exists ignore ZContainerIndex
                    overwriteContainerDilutions(container);
                    return; // if we did overwrite with common dosages we don't need Num == ZContainerIndex
                }
            }

            // Container numbers in the settings are one-based, so z container index 0 matches Num
            // 1; this lookup runs when the common container is not requested or has no doses.
            container = TransformSettings.UncommonDoses.Container?.FirstOrDefault(u => u.Num == ZContainerIndex + 1);
            overwriteContainerDilutions(container);
        }

        private void overwriteContainerDilutions(UncommonDosesSettingsDataContainer container)
        {
            if (container?.Dose == null || !container.Dose.Any())
            {
                return;
            }

            var doses = container.Dose;

            for (var d = 0; d < doses.Length; d++)
            {
                var dose = doses[d];
                var positions = dose.Positions.ReadCsvToInts();
                for (var p = 0; p < positions.Length; p++)
                {
                    var index = positions[p];
                    // Dose positions are one-based: with a Count of 96, position 1 writes entry 0
                    // and position 96 writes entry 95, while 97 is skipped. A later dose in the
                    // list overwrites an earlier one at the same position.
                    if (DilutionsMatrix.Count > index - 1)
                    {
                        DilutionsMatrix[index - 1] = new Position1D<Double>(dose.Value);
                    }
                }
            }
        }

        private Double[] buildFromContainers(SampleInfo sample)
        {
            return
                Layout.Positions(ZContainerIndex, sample)
                    .Select(ci => DilutionsMatrix[ci][0].Value)
                    .ToArray();
        }
    }
}
