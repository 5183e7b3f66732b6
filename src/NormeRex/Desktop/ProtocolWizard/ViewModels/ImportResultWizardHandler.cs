/*
 * Declares a delegate type that maps an IImportResult to an IWizardStep.
 */
using NormeRex.Desktop.Dialogs;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.Desktop.ProtocolWizard.ViewModels
{
    public delegate IWizardStep ImportResultWizardHandler(IImportResult importResult);
}
