/*
 * Presents a protocol wizard step as an assay configuration, passing each property read on to the
 * step instead of storing values.
 */
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.PlugIns.Interfaces;

namespace ImportWizard
{
    internal class WizardAssayConfiguration : IAssayConfiguration
    {
        private readonly ProtocolWizardStep wizardContext;

        public WizardAssayConfiguration(ProtocolWizardStep wizardContext)
        {
            this.wizardContext = wizardContext;
        }

        private ProtocolWizardStep WizardContext
        {
            get { return wizardContext; }
        }

        public BaseLayout Layout
        {
            // Read through the builder each time, so it matches whatever layout the builder holds
            // at that moment.
            get { return WizardContext.Builder.Layout; }
        }

        public SupportedMeasurements SupportedMeasurements
        {
            // The step rebuilds this on every access, since nothing is cached here.
            get { return WizardContext.BuildSupportedMeasurements(); }
        }
    }
}
