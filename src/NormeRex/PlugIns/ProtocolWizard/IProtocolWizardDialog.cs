/*
 * Shows a protocol wizard; the protocol name and the raw files to import are optional and default
 * to null.
 */
namespace NormeRex.PlugIns.ProtocolWizard
{
    public interface IProtocolWizardDialog
    {
        ProtocolWizardResult Show(string protocolName = null, string[] importRawFiles = null);
    }
}
