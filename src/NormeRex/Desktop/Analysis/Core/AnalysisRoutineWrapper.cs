/*
 * Runs an analysis plug-in through a proxy and turns the current run into an XML report file.
 * Initialize must be called first: it stores the plug-in assembly and class names that every later
 * proxy is loaded with, asks the plug-in whether it supports logging, and raises Initialized.
 * TryPerformAnalysis writes the run details to a sandbox file and builds the protocol XML. It then
 * checks license features and script permission, hands protocol, run details and parameters
 * (content folder and electronic-signature data) to the plug-in, and asks it to build the report.
 * Failures are shown through a notification scope and the message provider, and the run details
 * file is cleaned up in a finally block.
 */
using ImportWizard;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.Desktop.Security;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Saam;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;
using NormeRex.Security.Common;
using NormeRex.Security.Data.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace NormeRex.Desktop.Analysis.Core
{
    public class AnalysisRoutineWrapper
    {
        #region Fields

        /// <summary>
        /// Set by Initialize and read by MakeAnalysisRoutineProxy; both are null until Initialize
        /// runs.
        /// </summary>
        string pluginAssembly, pluginClass;

        readonly IDependencyContainer container;
        /// <summary>
        /// Resolved once in the constructor, unlike the other services, which are resolved from the
        /// container on every property read.
        /// </summary>
        readonly IAssayPackageContent content;

        /// <summary>
        /// Backing field for IsLogSupported, filled by Initialize from the plug-in's own answer.
        /// </summary>
        bool isLogSupported;

        Action<AnalysisRoutineWrapper> initialized;

        #endregion

        #region Constructor and Properties

        public AnalysisRoutineWrapper(IDependencyContainer container)
        {
            if (container == null)
                throw new ArgumentNullException("container");

            this.container = container;
            content = container.Resolve<IAssayPackageContent>();
        }

        IDependencyContainer Container { get { return container; } }

        /// <summary>
        /// None of these service properties caches its result, so every read returns whatever the
        /// container resolves at that moment.
        /// </summary>
        AssayProtocolDataHub Hub { get { return Container.Resolve<AssayProtocolDataHub>(); } }

        ISaamProvider MsgProvider { get { return Container.Resolve<ISaamProvider>(); } }

        ISandbox Sandbox { get { return Container.Resolve<ISandbox>(); } }

        ILicenseValidator LicenseValidator { get { return Container.Resolve<ILicenseValidator>(); } }

        INotificationService NotificationService
        {
            get
            {
                return Container.Resolve<INotificationService>();
            }
        }

        ILocalSettingsProvider Settings { get { return Container.Resolve<ILocalSettingsProvider>(); } }

        ISecurityManagerClient Security
        {
            get
            {
                return Container.Resolve<ISecurityManagerClient>();
            }
        }

        IProxyFactory ProxyFactory
        {
            get
            {
                return Container.Resolve<IProxyFactory>();
            }
        }

        ILog Logger
        {
            get
            {
                return Container.Resolve<ILog>();
            }
        }

        IAssayPackageContent Content { get { return content; } }

        public bool IsLogSupported
        {
            get { return isLogSupported; }
            private set { isLogSupported = value; }
        }

        public event Action<AnalysisRoutineWrapper> Initialized
        {
            add { initialized += value; }
            remove { initialized -= value; }
        }

        /// <summary>
        /// Raises Initialized with this wrapper as the argument and does nothing when nobody has
        /// subscribed.
        /// </summary>
        void OnInitialized()
        {
            if (initialized != null)
                initialized(this);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Opens a short-lived proxy only to ask about log support. Initialized fires before that
        /// proxy is disposed, so handlers run while it is still alive. Calling Initialize again
        /// replaces the names used by later proxies.
        /// </summary>
        public void Initialize(string pluginAssembly, string pluginClass)
        {
            this.pluginAssembly = pluginAssembly;
            this.pluginClass = pluginClass;

            using (var proxy = MakeAnalysisRoutineProxy())
            {
                isLogSupported = proxy.Instance.VerifyIfLogIsSupported();

                OnInitialized();
            }
        }

        /// <summary>
        /// Each call creates a new proxy and loads the plug-in into it by the stored names. The
        /// caller owns the result and must dispose it, as both callers do with using.
        /// </summary>
        IProxy<AnalysisPlugInProxy> MakeAnalysisRoutineProxy()
        {
            var result = ProxyFactory.Create<AnalysisPlugInProxy>(null, Container);

            result.Instance.InitializePlugIn(pluginAssembly, pluginClass);

            return result;
        }

        /// <summary>
        /// Returns true only when the plug-in built the report. reportFilePath stays null on the
        /// early failures, but once the report path has been generated it remains set, even when
        /// BuildReport fails or an exception follows.
        /// </summary>
        public bool TryPerformAnalysis(bool showPopupNotifications, out string reportFilePath)
        {
            Logger.Debug("Attempting to perform Assay Analysis...", "AnalysisRoutineWrapper");

            // Shows a "Calculating" notification; every return inside the try below completes it,
            // either as success or through ShowError.
            var notification = new NotificationScope(NotificationService, "Calculating results.",
                "Calculating...", showPopupNotifications);
            reportFilePath = null;

            // Starts empty so the finally block can run even when the loaded check fails first;
            // File.Exists returns false for an empty path, so nothing is deleted then.
            string runDetailsPath = string.Empty;
            using (var analysisroutineProxy = MakeAnalysisRoutineProxy())
            {
                var plugIn = analysisroutineProxy.Instance;

                try
                {
                    if (!plugIn.IsLoaded())
                    {
                        Logger.Error("The requested plugin could not be loaded.", "AnalysisRoutineWrapper");

                        ShowError(notification, "The requested plugin could not be loaded.");

                        return false;
                    }

                    // The run details must be on disk before ConfigureAssay, which receives this
                    // path. The current method's name is passed to the sandbox along with the
                    // extension.
                    runDetailsPath = Sandbox.GeneratePath(".assayRunDetails.xml", MethodBase.GetCurrentMethod().Name);
                    var isSus = ModelSerializer.SerializeToFile(Hub.GetRunDetailsForAnalysis(), runDetailsPath);

                    // The protocol XML may first be rebuilt with report font defaults; the hub
                    // then adjusts it by reference before it is parsed.
                    var protocol = GetActualRunDetailsConfiguration();
                    Hub.ApplyRunDetailsTweaks(ref protocol);

                    var protocolDocument = AssayXmlDocument.LoadAssayXml(protocol);

                    Logger.Debug("Validating analysis pro features.", "AnalysisRoutineWrapper");
                    // The license check runs before the permission check, so a user without Pro
                    // gets the upgrade message rather than the script-permission message.
                    string featureName;
                    if (!ValidateMtaConfigurationForProRequirements(protocolDocument, out featureName))
                    {
                        CleanAfterFailedAnalysis(notification);

                        Logger.Error("Some MTA features are not supported in this license.", "AnalysisRoutineWrapper");
                        string warningMessage = "The calculations cannot be performed. Your software license does not include "
                            + featureName + ". <a>Upgrade your license to Pro</a> to enable this feature.";
                        DisplayMessage(KnownNotifications.AnalysisProFeatureMissing, warningMessage);

                        return false;
                    }

                    Logger.Debug("Validating permission.", "AnalysisRoutineWrapper");
                    string resultMessage;
                    if (!ValidateMtaConfigurationForPermission(protocolDocument, out resultMessage))
                    {
                        CleanAfterFailedAnalysis(notification);

                        Logger.Error("MTA configuration contains forbidden options.", "AnalysisRoutineWrapper");
                        MsgProvider.Display(KnownNotifications.AnalysisForbidden, SaamMessageType.Error, true, false, resultMessage, LicenseManagement);
                        DisplayMessage(KnownNotifications.AnalysisForbidden, resultMessage);

                        return false;
                    }
                    
                    Logger.Debug("Configuring analysis plugin.", "AnalysisRoutineWrapper");
                    // Parameters carry the content folder plus the electronic-signature entries
                    // built by AddSecurityParameters.
                    plugIn.ConfigureAssay(protocol, runDetailsPath, BuildParameters(protocolDocument));

                    reportFilePath = Sandbox.GeneratePath(".report.xml", "Report");

                    Logger.Debug("Building XML report and saving to temporary file: \"" + reportFilePath + "\".", "AnalysisRoutineWrapper");

                    // On false the plug-in is asked to log its own advice, and the log records
                    // whether the report file exists anyway.
                    if (!plugIn.BuildReport(reportFilePath))
                    {
                        CleanAfterFailedAnalysis(notification);

                        Logger.Error("BuildXmlReport returned false. "
                            + "The result file exists: " + File.Exists(reportFilePath) + ". "
                            + "Its path: " + reportFilePath
                            , "AnalysisRoutineWrapper");

                        plugIn.LogAdvice();

                        return false;
                    }

                    // Non-MTA reports go through the XML migrator before success is reported; MTA
                    // reports are left as the plug-in wrote them.
                    MigrateIfStandard(reportFilePath);

                    Logger.Debug("Report was successfully produced.", "AnalysisRoutineWrapper");

                    notification.WithController(n => n.Complete("Calculations successfully completed.", "Calculations Complete", null, false));
                    // Runs only after success and warns when a fixed rack layout and the loaded
                    // containers disagree on position counts.
                    CheckAndNotifyIfPartialLayoutDataExists();
                    return true;
                }
                catch (Exception ex)
                {
                    // Any exception from the hub, the serializer or the plug-in ends here, and
                    // reportFilePath keeps whatever value it had reached.
                    Logger.Error("Unable to produce a valid report for the given configuration.", ex);
                    ShowError(notification, "Unable to produce a valid report for the given configuration. Please see details in a log file.");

                    return false;
                }
                finally
                {
                    // Runs on every exit from the try, including the early returns, and forces a
                    // collection after the cleanup.
                    CleanRunDetailsFile(runDetailsPath);
                    GC.Collect();
                }
            }
        }

        /// <summary>
        /// Shows an error whose link callback opens the license update page.
        /// </summary>
        private void DisplayMessage(NotificationKind notificationKind, string message)
        {
            MsgProvider.Display(notificationKind, SaamMessageType.Error, true, false, message, LicenseManagement);
        }

        /// <summary>
        /// Link callback for license messages; the argument passed by the message provider is
        /// ignored.
        /// </summary>
        private void LicenseManagement(string _)
        {
            LicenseValidator.DisplayUpdateLicensePage();
        }

        /// <summary>
        /// A missing file is skipped. A failed delete is logged and swallowed, so cleanup cannot
        /// replace the analysis result with an exception.
        /// </summary>
        void CleanRunDetailsFile(string runDetailsFile)
        {
            if (!File.Exists(runDetailsFile))
                return;

            try
            {
                File.Delete(runDetailsFile);
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to clean temporary run details file:" + runDetailsFile + ".", ex);
            }
        }

        /// <summary>
        /// Switches the notification to the error type first, then completes it with the message
        /// under a fixed title.
        /// </summary>
        void ShowError(NotificationScope notification, string message)
        {
            notification.WithController(n => n.ChangeType(NotificationType.Error));
            notification.WithController(n => n.Complete(message, "Calculation Complete", null, false));
        }

        void CleanAfterFailedAnalysis(NotificationScope notification)
        {
            ShowError(notification, "Unable to produce a valid report for the given configuration.");
        }

        /// <summary>
        /// Always contains ContentFolder. AddSecurityParameters then adds either a disable reason
        /// or the signature entries, never both.
        /// </summary>
        Dictionary<string, string> BuildParameters(AssayXmlDocument protocolDocument)
        {
            var parameters = new Dictionary<string, string>
            {
                { "ContentFolder", Hub.ContentFolder }
            };

            AddSecurityParameters(protocolDocument, parameters);

            return parameters;
        }

        /// <summary>
        /// Has three outcomes. When security is off, the reason is EnhancedSecurityDisabled. When
        /// signatures are off, or the protocol lacks a signature report item, the reason is
        /// ElectronicSignaturesDisabled. Otherwise it adds four entries: two file paths, the
        /// serialized definitions and the serialized users. Dictionary.Add throws on a duplicate
        /// key, so this may run only once per dictionary.
        /// </summary>
        void AddSecurityParameters(AssayXmlDocument protocolDocument, Dictionary<string, string> parameters)
        {
            if (!Security.IsEnabled)
            {
                parameters.Add("ElectronicSignaturesDisableReason", "EnhancedSecurityDisabled");
                return;
            }

            bool protocolHasSignatures = Security.UseElectronicSignatures
                && Hub.GetIsMtaWithElectronicSignaturesReportItem(protocolDocument);
            if (!protocolHasSignatures)
            {
                parameters.Add("ElectronicSignaturesDisableReason", "ElectronicSignaturesDisabled");
                return;
            }
            // When Protocol or Results is null, the stored value is null rather than the key being
            // omitted.
            parameters.Add("ProtocolElectronicSignaturesFilePath", Content.Protocol?.ElectronicSignaturesFilePath);
            parameters.Add("ResultElectronicSignaturesFilePath", Content.Results?.ElectronicSignaturesFilePath);

            var definitions = Security.GetElectronicSignatureDefinitions();
            parameters.Add("ElectronicSignaturesDefinitions",
                ModelSerializer.SerializeToString(definitions));

            // Every user returned by the security client becomes an entry, disabled ones included;
            // the enabled state only shapes their IsValid flag.
            var usersData = Security.GetUsers()
                .Select(ConvertToElectronicSignatureUserData)
                // ToArray is needed to properly serialize xml
                .ToArray();
            parameters.Add("EnhancedSecurityUsersFullNames",
                ModelSerializer.SerializeToString(usersData));
        }

        /// <summary>
        /// With a fixed layout of 8 usable positions and 12 loaded positions, the "greater than"
        /// notice appears with a help link. With 12 against 8, the truncation notice appears. Equal
        /// counts, a non-fixed layout or a non-rack layout show nothing.
        /// </summary>
        void CheckAndNotifyIfPartialLayoutDataExists()
        {
            var rackLayout = Hub.Layout.CurrentBaseLayout as RackLayout;
            if (rackLayout != null && rackLayout.IsFixedRackLayout())
            {
                if (rackLayout.NumPositionWithoutUnused < Hub.Layout.ActiveContainerCollection.NumPositions)
                {
                    MsgProvider.Display(KnownNotifications.RackFixedLayoutLessTipInformation,
                        SaamMessageType.Information, true, true,
                        "The number of samples is greater than those defined on the layout; the additional samples will be excluded from the assay. To include these samples add further samples to the layout or use a <a>dynamic layout</a>.",
                        OpenDynamicLayoutHelp);
                }
                else if (rackLayout.NumPositionWithoutUnused > Hub.Layout.ActiveContainerCollection.NumPositions)
                {
                    MsgProvider.Display(KnownNotifications.RackFixedLayoutMoreTipInformation,
                        SaamMessageType.Information, true, true,
                        "The number of samples is less than those expected by the layout; the layout has been truncated accordingly.");
                }
            }
        }

        /// <summary>
        /// featureName is null whenever true is returned. The multiple-plate check applies to every
        /// plug-in, because it comes before the MTA test. The MTA checks then run in order (best
        /// fit, library curve, report script), and the first match names the feature.
        /// </summary>
        bool ValidateMtaConfigurationForProRequirements(AssayXmlDocument protocol, out string featureName)
        {
            featureName = null;

            // pro license contains all features so we can exit here
            if (LicenseValidator.HasFeature(Features.MatrixTransformAnalysisBasic))
                return true;

            if (Hub.Layout.ActiveContainerCollection.NumContainers > 1)
            {
                featureName = "Multiple-Plate analysis";
                return false;
            }

            if (!Hub.GetIsPluginMTA())
                return true;

            // The queries rely on the protocol's namespace manager for the mta prefix. A null node
            // list fails the null-conditional comparison and counts as no match.
            var node = protocol.SelectNodes("/assay/PlugIn/mta:MatrixTransformAnalysis/mta:Transforms/mta:Transform/mta:Settings/mta:StandardCurveFit[@FitMethod='BestFit']",
                protocol.NamespaceManager);
            if (node?.Count > 0)
            {
                featureName = "Best-Fit analysis";
                return false;
            }

            node = protocol.SelectNodes("/assay/PlugIn/mta:MatrixTransformAnalysis/mta:Transforms/mta:Transform[@ClassName='StandardCurveFitFromLibrary']",
                protocol.NamespaceManager);
            if (node?.Count > 0)
            {
                featureName = "Fit to Library Curve analysis";
                return false;
            }

            node = protocol.SelectNodes("/assay/PlugIn/mta:MatrixTransformAnalysis/mta:Report/mta:Script",
                protocol.NamespaceManager);
            if (node?.Count > 0)
            {
                featureName = "support for script execution.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Blocks only when the plug-in is MTA, the license has the Pro feature and scripts cannot
        /// run, and then only if the report has a Script node. Without Pro, scripts have already
        /// been rejected by the license check.
        /// </summary>
        bool ValidateMtaConfigurationForPermission(AssayXmlDocument protocol, out string resultMessage)
        {
            resultMessage = null;

            bool isMta = Hub.GetIsPluginMTA();
            bool hasProFeature = LicenseValidator.HasFeature(Features.MatrixTransformAnalysisBasic);
            // The scripting manager is resolved from the hub's container, not from this wrapper's
            // container.
            if (!isMta || !hasProFeature || Hub.Container.Resolve<global::NormeRex.Scripting.Events.EventScriptingManager>().CanExecuteScripts)
                return true;

            var node = protocol.SelectNodes("/assay/PlugIn/mta:MatrixTransformAnalysis/mta:Report/mta:Script",
                protocol.NamespaceManager);
            if (node?.Count > 0)
            {
                resultMessage = "The calculations cannot be performed. This protocol uses report scripting. You do not have permission to execute scripts. "
                    + "Please contact your system administrator for more information.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the hub's config XML unchanged for non-MTA plug-ins, or when the MTA report
        /// already has a font name and size. Otherwise it returns the XML with its MTA section
        /// replaced by the completed configuration.
        /// </summary>
        private string GetActualRunDetailsConfiguration()
        {
            if (!Hub.GetIsPluginMTA())
                return Hub.ConfigXml;

            var mta = Hub.GetMTAConfig();
            var mtaHasChanged = ConversionOptionsAreMissing(mta);
            if (!mtaHasChanged)
                return Hub.ConfigXml;
            // This will recreate the config xml for the case where the configuration options were set on the options screen.
            return MatrixTransformXmlHelper.ReplaceMtaConfig(Hub.ConfigXml, mta);
        }

        /// <summary>
        /// Mutates mta.Report in place and returns false when Report is null. With an empty
        /// FontName and a FontSize of 0, both are filled from local settings and the result is
        /// true; with a name set and a size of 10, the result is false.
        /// </summary>
        bool ConversionOptionsAreMissing(MatrixTransformAnalysis mta) // This can happen when user sets conversion options on options screen and saves a run.
        {
            var mtaHasChanged = false;
            if (mta.Report == null) return false;
            if (string.IsNullOrEmpty(mta.Report.FontName))
            {
                mta.Report.FontName = Settings.ReportFontName;
                mtaHasChanged = true;
            }
            if (mta.Report.FontSize == 0)
            {
                mta.Report.FontSize = Settings.ReportFontSize;
                mtaHasChanged = true;
            }
            return mtaHasChanged;
        }

        /// <summary>
        /// A null id or full name becomes an empty string. IsValid is true for every user unless
        /// signatures require the signer to remain valid, in which case it follows IsEnabled.
        /// </summary>
        private ElectronicSignaturesUserData ConvertToElectronicSignatureUserData(IUserSettings userSettings)
        {
            var userData = new ElectronicSignaturesUserData();
            userData.UserId = userSettings.UserId ?? "";
            userData.UserFullName = userSettings.GetFullName() ?? "";
            userData.IsValid = !Security.SignatureRequiresSignerToRemainValid || userSettings.IsEnabled;
            return userData;
        }

        /// <summary>
        /// The url argument is ignored; a fixed help topic about dynamic layouts is opened.
        /// </summary>
        private void OpenDynamicLayoutHelp(string url)
        {
            Hub.OpenHelpTopic(@"C_Desktop\D2_Rack_Editor\Dynamic Layouts.htm");
        }

        /// <summary>
        /// Only non-MTA reports are migrated, and the deprecation warning on the migrator is
        /// suppressed just around that call.
        /// </summary>
        private void MigrateIfStandard(string reportFilePath)
        {
            if (!Hub.GetIsPluginMTA())
#pragma warning disable CS0618
                XmlMigrator.MigrateFile(reportFilePath);
#pragma warning restore CS0618
        }
        #endregion
    }
}
