/*
 * Exposes an AssayProtocolDataHub through IAssayConfiguration, reading the current base layout and
 * the measurements from the hub on every property access rather than keeping its own copies.
 */
namespace ImportWizard
{
    using NormeRex.Data;
    using NormeRex.Desktop.Analysis.Core;
    using NormeRex.PlugIns.Interfaces;
    using static NormeRex.Data.Layout.LayoutDetails;

    internal class AssayConfigurationAdapter : IAssayConfiguration
    {
        private readonly AssayProtocolDataHub dataHub;

        public AssayConfigurationAdapter(AssayProtocolDataHub dataHub)
        {
            this.dataHub = dataHub;
        }

        private AssayProtocolDataHub DataHub => this.dataHub;

        public BaseLayout Layout => this.DataHub.Layout.CurrentBaseLayout;

        public SupportedMeasurements SupportedMeasurements =>
            this.DataHub.Measurements;
    }
}
