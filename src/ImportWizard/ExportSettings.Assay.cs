using NormeRex.Common.Desktop.Configuration;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Licensing;

namespace ImportWizard
{
    /// <summary>
    /// The protocol the wizard's settings make (the piece of <see cref="ExportSettings"/> that
    /// <see cref="ProtocolWizardStep"/> calls to write the protocol's assay file).
    /// </summary>
    partial class ExportSettings
    {
        /// <summary>
        /// Builds the assay of the protocol from the chosen settings: its name, the version it is made with, the measurement and field data
        /// matrices (with their Ids), the layout (pointing at the default raw and field data files when there are
        /// such matrices), plex sample handling, the MatrixTransform analysis settings and, with a themeable
        /// licence, the logo.
        /// </summary>
        /// <returns>The assay of the protocol.</returns>
        public assay CreateAssay()
        {
            var matrices = getMatrices();
            var layouts = Layout.GetAssayLayout(
                HasMeasurements ? DefaultRawDataPath : "",
                HasFieldDataMatrices ? DefaultFieldDataPath : "");

            var assay = new assay
            {
                name = Name,
                version = NormeRexConfigurationManager.GetNormeRexVersion().ToString(),
                Measurements = matrices,
                Layouts = layouts,
                containerSampleHandlingSpecified = UsePlexContainers,
                containerSampleHandling = assayContainerSampleHandling.ByPlex,
                PlugIn = new assayPlugIn
                {
                    Type = assayPlugInType.MatrixTransformAnalysis,
                    Any = createAssayLayoutSettingsXmlElement(matrices, layouts.Type)
                }
            };

            // The logo file is added to the package only with this feature (ProtocolWizardStep.AddTheme).
            if (LicenseFeatures.HasFeature(Features.ThemeableApplications))
                assay.logo = LogoPath;

            return assay;
        }

        /// <summary>
        /// Converts a matrix field type to the field type of the analysis' raw matrix: numeric fields stay
        /// numeric, every other field is a string field.
        /// </summary>
        /// <param name="type">Matrix field type.</param>
        /// <returns>Raw matrix field type.</returns>
        static RawMatrixFieldType toRawMatrixFieldType(MatrixFieldType type)
        {
            return type == MatrixFieldType.Numeric
                ? RawMatrixFieldType.Numeric
                : RawMatrixFieldType.String;
        }
    }
}
