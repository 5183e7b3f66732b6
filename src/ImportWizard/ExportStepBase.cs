/*
 * Base for the export wizard pages that resolves an ExportWizardContext from the container, so
 * each page reads and writes its Configuration and Settings.
 */
using NormeRex.Desktop.Analysis.ViewModels;
using NormeRex.PlugIns;

namespace ImportWizard
{
    internal class ExportStepBase : WizardStepViewModelBase
    {
        protected readonly ExportWizardContext exportContext;

        protected ExportStepBase(IDependencyContainer container) : base(container)
        {
            exportContext = Container.Resolve<ExportWizardContext>();
        }
    }
}
