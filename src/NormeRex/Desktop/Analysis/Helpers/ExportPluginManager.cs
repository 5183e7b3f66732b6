/*
 * Runs export report plugins through a proxy created per call, checking a plugin file before it is
 * asked for settings or an export. The check pairs the runtime's strong-name signature test with a
 * comparison of public key tokens. The plugin's token must match the token of the assembly that
 * defines the export report plugin type. Each public method opens its own proxy in a using block,
 * so the proxy is disposed after one call. Failures are logged and become null, an empty name or a
 * result carrying an error message; they are not thrown.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using ImportWizard;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces.Desktop;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.Analysis.Helpers
{
    public class ExportPluginManager
    {

        private readonly IProxyFactory _proxyFactory;
        private readonly IPlugInFactory _plugInFactory;
        private readonly ILog _log;

        [DllImport("mscoree.dll", CharSet = CharSet.Unicode)]
        private static extern bool StrongNameSignatureVerificationEx(
            string wszFilePath, 
            bool fForceVerification,
            ref bool pfWasVerified);

        public ExportPluginManager(IProxyFactory proxyFactory, IPlugInFactory plugInFactory, ILog log)
        {
            _proxyFactory = proxyFactory ?? throw new ArgumentNullException(nameof(proxyFactory));
            _plugInFactory = plugInFactory ?? throw new ArgumentNullException(nameof(plugInFactory));
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        private IProxyFactory ProxyFactory => _proxyFactory;
        private IPlugInFactory PlugInFactory => _plugInFactory;
        private ILog Log => _log;


        /// <summary>
        /// Serializable container for what PrepareSettingsToSave returns: binding and settings XML
        /// plus any error text.
        /// </summary>
        [Serializable]
        public class ExportPluginSettings
        {
            public string BindingXml { get; set; }
            public string SettingsXml { get; set; }
            public string ErrorMessage { get; set; }
        }

        private Boolean VerifyExportPluginIntegrity(string pluginPath)
        {
            try
            {
                var strongNameFlag = false;
                Log.Debug("Verification of export plugin for strong name signature...");
                // Passing false for forced verification, and then requiring both the return value
                // and the was-verified flag, rejects a file whose check was skipped by machine
                // settings.
                var strongNameOk = StrongNameSignatureVerificationEx(pluginPath, false, ref strongNameFlag);

                // The single & does not short-circuit. The token comparison, and the proxy it
                // creates, therefore runs even when the signature test has already failed. Any
                // exception from either step is logged and yields false.
                if ((VerifyPluginDependencies(pluginPath) & strongNameOk & strongNameFlag))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Unexpected error occurs during the export plugin validation.", ex);
            }
            return false;
        }

        /// <summary>
        /// Check if plugin is signed with our public key
        /// </summary>
        private bool VerifyPluginDependencies(string pluginPath)
        {
            var publicKey = Type.GetTypeFromHandle(ExportReportPluginTypeHandle.GetExportReportPluginTypeHandle()).Assembly.GetName().GetPublicKeyToken();
            using (var exportPluginProxy = CreateExportPluginProxy())
            {
                var pluginTokenArray = exportPluginProxy.Instance.GetAssemblyPublicKeyToken(pluginPath);

                // Tokens of different length fail at once. Otherwise any byte that differs at the
                // same index fails, so two empty tokens count as a match.
                if (pluginTokenArray.Length != publicKey.Length)
                {
                    return false;
                }

                return !pluginTokenArray.Where((t1, t) => t1 != publicKey[t]).Any();
            }
        }

        /// <summary>
        /// Unlike the settings and export methods, the name lookup runs without the integrity
        /// check. Any failure is logged and reported as an empty string.
        /// </summary>
        public string GetPluginName(string pluginPath)
        {
            using (var pluginProxy = CreateExportPluginProxy())
            {
                try
                {
                    return pluginProxy.Instance.GetExportPluginTypeName(pluginPath);
                }
                catch (Exception ex)
                {
                    Log.Error("Unexpected error occurs during the export plugin execution.", ex);
                    return string.Empty;
                }
            }
        }

        public ExportPluginSettings GetPluginSettings(string pluginPath, bool isMtaResults)
        {
            if (!VerifyExportPluginIntegrity(pluginPath))
            {
                return null;
            }

            using (var exportPluginProxy = CreateExportPluginProxy())
            {
                try
                {
                    return exportPluginProxy.Instance.PrepareSettingsToSave(pluginPath, isMtaResults);
                }
                catch (Exception ex)
                {
                    Log.Error("Unexpected error occurs during the export plugin execution.", ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// A failed integrity check returns null. An exception from the plugin instead returns a
        /// result whose ErrorMessage holds a fixed message, which lets callers tell the two cases
        /// apart.
        /// </summary>
        public ExportReportResults ExecuteExportPlugin(string pluginPath, IExportReportData exportData, bool isMtaResults, string settings)
        {
            var pluginOk = VerifyExportPluginIntegrity(pluginPath);
            if (!pluginOk)
            {
                return null;
            }

            using (var exportPluginProxy = CreateExportPluginProxy())
            {
                try
                {
                    return exportPluginProxy.Instance.ExportReport(pluginPath, exportData, isMtaResults, settings);
                }
                catch (Exception ex)
                {
                    const string message = "An unexpected error has occurred during the export plugin execution.";
                    Log.Error(message, ex);
                    return new ExportReportResults
                    {
                        ErrorMessage = message
                    };
                }
            }
        }

        private IProxy<ExportPluginProxy> CreateExportPluginProxy()
        {
            return ProxyFactory.Create<ExportPluginProxy>("ExportPluginProxy", PlugInFactory, Log);
        }
    }
}
