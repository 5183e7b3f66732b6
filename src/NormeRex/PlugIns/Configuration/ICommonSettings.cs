/*
 * Describes shared settings: default concentrations, start concentration and factor, an import
 * file size limit in megabytes and several configuration objects, plus Save, which stores protocol
 * wizard settings and can be told to suppress errors.
 */
using NormeRex.Data.Xml;
using NormeRex.Data.Xml.ScriptEditorConfiguration;

namespace NormeRex.PlugIns.Configuration
{
    public interface ICommonSettings
    {
        string DefaultConcentrations { get; }
        double DefaultStartConcentration { get; }
        double DefaultFactor { get; }
        double ImportFileSizeLimitMB { get; }
        ScriptEditorConfiguration ScriptEditorConfiguration { get; }
        BestFitSearch BestFitSearch { get; }
        ProtocolWizardSettings ProtocolWizardSettings { get; }
        ImportConfig ImportConfig { get; }
        void Save(ProtocolWizardSettings settings, bool suppressErrors = false);
    }
}
