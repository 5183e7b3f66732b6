/*
 * Routes on-screen notification messages to whichever host control is currently bound, and keeps a
 * catalog of the notification kinds the application knows. BindSaamHost and UnBindSaamHost
 * maintain one current host plus a stack of hosts it displaced, so a nested host can take over and
 * later hand control back. DisplaySaam packs its arguments into a SaamSettings and enqueues it on
 * the current host, while the Remove overloads forward removal by command name or by id. While no
 * host has been bound, displays and removals are dropped silently. GetKnownNotifications finds the
 * public static NotificationKind fields by reflection and appends the kinds reported by plug-ins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces.Desktop;

namespace NormeRex.Common.Desktop.Saam
{
    public static class SaamProvider
    {
        /// <summary>
        /// Hosts displaced by BindSaamHost; the top entry is the one UnBindSaamHost restores next.
        /// Only non-null hosts are pushed, and the same host may appear here more than once (bind
        /// A, bind B, bind A leaves A current with B and A stacked).
        /// </summary>
        private static readonly Stack<ISaamHostControl> oldSaamHostControls = new Stack<ISaamHostControl>();
        /// <summary>
        /// Target of every display and removal; null until the first BindSaamHost, and after that
        /// it can no longer become null because binding rejects null and unbinding only pops
        /// non-null entries.
        /// </summary>
        private static ISaamHostControl saamHostControl;

        /// <summary>
        /// Each kind pairs a Guid parsed at type initialization with its default text; a malformed
        /// Guid string here would make the whole class fail to initialize. Any new public static
        /// NotificationKind field added alongside these is picked up by GetKnownNotifications
        /// without further registration.
        /// </summary>
        public static readonly NotificationKind ESSystemNotSecured = new NotificationKind("618327FC-069B-4AC1-83AE-47327A7FF11D", "Library file and installation directory must be secured.");
        public static readonly NotificationKind TargetResultsLocationInvalid = new NotificationKind("79517B1D-E8CB-4113-A5E2-3CECB69EAF34", "Failed to save assay results using current Results Naming setting.");
        public static readonly NotificationKind ProtocolReadonly = new NotificationKind("4800760E-D203-4C25-9F23-1713412CCBF1", "File is Read-Only");
        public static readonly NotificationKind RecalculationRequired = new NotificationKind("F3E6191F-7963-437A-925C-AA428CE1DECA", "Press \"Calculate\" to generate the results for the new settings.");
        public static readonly NotificationKind TemplateIsBeingEdited = new NotificationKind("8F83C277-1687-4B56-B0B9-BFDCA123037E", "Template.docx file has been opened for editing in Word/WordPad.");
        public static readonly NotificationKind MSWordLocked = new NotificationKind("8D869119-0DDD-4BE9-9AB5-F9B1A1C55BCB", "MS Word is not Activated. You can start without it, but it may not work properly. Please Activate Ms Word within next 15 days.");
        public static readonly NotificationKind NoPrinters = new NotificationKind("35B77DD1-48BF-480F-BD9B-72CC76B7D306", "No printers are installed. Printing functions will not be available.");
        public static readonly NotificationKind ReportTemplateLocked = new NotificationKind("323FC11C-1ED9-49EF-ADEF-15FE8F620F90", "Report template is not activated. You can start without it, but it may not work properly. Please activate report template within next 15 days.");
        public static readonly NotificationKind ReportTemplateUpdated = new NotificationKind("A72D0EA1-8281-4E1B-9E2B-D35386CEB7ED", "If the Template is open in another application it may not refer to the latest version.");
        public static readonly NotificationKind LicensedFeatureUnavailable = new NotificationKind("DA4484F2-9195-4686-9696-00116AD03C89", "Software license issue detected. You can start without it, but it may not work properly. Please contact support@normerex.com.");
        public static readonly NotificationKind LicenseSupportEndingSoon = new NotificationKind("FD7C7D1A-8E19-4343-99FA-6BDEDD7F10CF", "Support service for your software is expiring soon. Support is the time during which you can run new data against Assay packages distributed by NormeRex.");
        public static readonly NotificationKind ApplicationUpdateFound = new NotificationKind("48FFAC2E-203D-4EFA-BAB2-33B332028EAD", "A newer version of NormeRex Analysis Software has been released and is available from your local administrator.");
        public static readonly NotificationKind AnalysisControlInvalidFlagging = new NotificationKind("8D19D0CA-F3E7-4CA1-9CC4-647CBB30E597", "Some measurements are flagged by invalid analysis controls.");
        public static readonly NotificationKind AnalysisControlInvalidFlagsRemoved = new NotificationKind("20AE429E-09D9-4E74-A9B4-0F67F370FB88", "Some measurements were flagged by invalid analysis controls. Flags were removed.");
        public static readonly NotificationKind TemporaryFolderLocked = new NotificationKind("1FFC4D10-DDFF-4DD9-97AC-16485E55E1D2", "Please select another directory in the directory selector, or select one in 'Directory for temporary files'.");
        public static readonly NotificationKind PrintFailed = new NotificationKind("4C1A3F5F-7658-4C72-91BF-B90073C703E1", "Failed to print.");
        public static readonly NotificationKind ImportSampleIDsOverriden = new NotificationKind("BBD67981-20AC-4EEB-B5C7-2EF19736D6A8", "Imported Sample IDs not used. 'Determine Sample ID from' is set to 'Sample ID if blank then Container ID'.");
        public static readonly NotificationKind ImportContainerIDsOverriden = new NotificationKind("6D59E5BA-2325-415F-8F28-19B62FA4BE27", "Imported Container IDs not used. 'Determine Container ID from' is set to 'Container ID if blank then Sample ID'.");
        public static readonly NotificationKind ExportAborted = new NotificationKind("C577932F-F4ED-4F92-A641-4621ABDFDEAE", "Export aborted.");
        public static readonly NotificationKind ExportFileCouldNotBeFound = new NotificationKind("209F38EF-9142-4A10-BA56-2A5B821B768B", "Export file could not be found.");
        public static readonly NotificationKind AnalysisProFeatureMissing = new NotificationKind("D549916E-5094-4131-9317-B0E5C8A1E72A", "This feature is available in a higher edition of the software. Please contact support@normerex.com.");
        public static readonly NotificationKind FolderPollNotInstalled = new NotificationKind("E9CCCD0E-FF34-4959-8AB2-334A5A75DB41", "Folder polling requires a valid Microsoft Access .mdb driver.");
        public static readonly NotificationKind MultiplePlateTipInformation = new NotificationKind("CA2AD896-FB29-4578-9740-3CBA1CE6358A", "Calculation values are not shown because current plate is not a part of evaluated samples.");
        public static readonly NotificationKind ProtocolCreatedInNewerVersion = new NotificationKind("23B58D0E-C23F-441A-94B8-45105E259831", "Protocol uses new settings created in a higher edition.");
        public static readonly NotificationKind CanNotPerformCalculate = new NotificationKind("83950EE4-8D57-4D8C-80BE-17D2994697B2", "Calculate is not available because the protocol uses new settings created in a higher edition.");
        public static readonly NotificationKind CanNotPerformSave = new NotificationKind("BC967A24-7942-4F86-AB56-93CE2AE744EE", "Save is not available because the protocol uses new settings created in a higher edition.");
        public static readonly NotificationKind UserGroupIsNotConfigured = new NotificationKind("8DC42ABB-2AF1-429D-A3B8-13789B9A0506", "You do not have permissions to edit this page. Please map user and security groups or inform your administrator.");
        public static readonly NotificationKind RackDynamicTipInformation = new NotificationKind("AE57FFF3-9598-4F33-984C-EDD1657E4F3D", "Dynamic adjustment of QC limits is configured to use rack control wells.");
        public static readonly NotificationKind RackFixedLayoutLessTipInformation = new NotificationKind("40F8DDF2-A187-41E8-9B93-2FB09F8F44B3", "The rack layout has no spare wells. To fix, add a plate or change the rack layout.");
        public static readonly NotificationKind RackFixedLayoutMoreTipInformation = new NotificationKind("E75FB49E-83A5-4933-A877-8AA56CA0E3EC", "There are more wells defined in Rack Layout than wells in imported raw data.");
        public static readonly NotificationKind RackNotEnoughMeasurementsTipWarning = new NotificationKind("845BB0EB-78A2-4F48-BB5E-CE212EAB4228", "Either change the rack layout or modify the raw data file to meet the rack layout requirements.");
        public static readonly NotificationKind CalculationCommandArgumentIgnored = new NotificationKind("9E472768-370E-4071-BE86-7B0A379FABCE", "Command-line argument /calc is for use with assay-protocol file.");
        public static readonly NotificationKind ImportRawCommandArgumentIgnored = new NotificationKind("BC24FBD6-1AED-41A9-A178-B05535175B55", "Command-line argument /import-raw is for use with assay-protocol file.");
        public static readonly NotificationKind FillAllUnusedSamples = new NotificationKind("583EE7AC-15B4-44F4-9015-B9C63C8CEC80", "Double-click on a position to fill the whole layout with the selected sample type.");
        public static readonly NotificationKind NoPermisionsForEditLayout = new NotificationKind("581E655D-AB15-4E29-A18E-A6A27B8ED17C", "You do not have permission to edit layouts");
        public static readonly NotificationKind NonMeasuredPositionsDetected = new NotificationKind("0C2C8B12-A914-472D-8ABB-49262FFCE1FC", "There are samples defined where there are no measurements.");
        public static readonly NotificationKind XmlConversionWarning = new NotificationKind("F0A689D0-81D5-42EE-BF90-B43564C310E5", "A problem occurred during report generation process");
        /// <summary>
        /// A plain string rather than a NotificationKind, so the reflection in
        /// GetKnownNotifications skips it; it is meant for the commandName-based display and
        /// Remove(String).
        /// </summary>
        public static readonly string LicenseSupportExpirationCommand = "LicenseSupportExpiration";

        /// <summary>
        /// Must stay below ProtocolReadonly because static field initializers run in textual order;
        /// placed above it, the field would still be null and the ToString call would throw during
        /// type initialization.
        /// </summary>
        public static readonly string ProtocolReadonlyKey = ProtocolReadonly.ToString();

        /// <summary>
        /// Immutable id/description pair whose constructors are internal, so outside code gets
        /// instances only from the fields above or from GetKnownNotifications. The class defines no
        /// equality of its own, so two instances with the same Id are different objects; compare
        /// them by Id.
        /// </summary>
        public class NotificationKind
        {
            private readonly Guid id;
            private readonly string description;

            /// <summary>
            /// new Guid(string) throws FormatException on badly formatted text and
            /// ArgumentNullException on null.
            /// </summary>
            internal NotificationKind(string id, string description = null)
                : this(new Guid(id), description)
            { }

            /// <summary>
            /// Used directly by GetKnownNotifications to wrap plug-in entries; description may be
            /// null.
            /// </summary>
            internal NotificationKind(Guid id, string description = null)
            {
                this.id = id;
                this.description = description;
            }

            public Guid Id
            {
                get { return id; }
            }

            public string Description
            {
                get { return description; }
            }
        }

        /// <summary>
        /// Rebinding the current host returns early so the stack does not gain a copy of it;
        /// otherwise the previous host is saved. Example: bind A, then B gives current B with stack
        /// [A]; binding B again changes nothing.
        /// </summary>
        public static void BindSaamHost(ISaamHostControl saamHostControl)
        {
            if (saamHostControl == null)
            {
                throw new ArgumentNullException("saamHostControl");
            }
            if (saamHostControl == SaamProvider.saamHostControl)
            {
                return;
            }
            if (SaamProvider.saamHostControl != null)
            {
                oldSaamHostControls.Push(SaamProvider.saamHostControl);
            }
            SaamProvider.saamHostControl = saamHostControl;
        }

        /// <summary>
        /// Without an argument the previous host is restored unconditionally; with one, only if it
        /// is the current host, so a stale unbind from an outer host cannot pop the inner one. With
        /// an empty stack nothing happens, so the first bound host is never released. Example:
        /// current B, stack [A]: UnBind(A) does nothing, UnBind(B) makes A current, then UnBind(A)
        /// leaves A bound.
        /// </summary>
        public static void UnBindSaamHost(ISaamHostControl saamHostControl = null)
        {
            if (oldSaamHostControls.Count <= 0)
            {
                return;
            }
            if (saamHostControl == null || SaamProvider.saamHostControl == saamHostControl)
            {
                SaamProvider.saamHostControl = oldSaamHostControls.Pop();
            }
        }

        private static void EnqueueAddSaam(NormeRex.PlugIns.Interfaces.Desktop.SaamSettings saamSettings)
        {
            // Read the shared field once so the null check and the call below use the same host
            // even if it is rebound in between.
            ISaamHostControl saamHostControlLocal = SaamProvider.saamHostControl;
            if (saamHostControlLocal == null)
            {
                return;
            }

            saamHostControlLocal.EnqueueAddSaam(saamSettings);
        }

        /// <summary>
        /// Dereferences id.Id, so a null kind throws NullReferenceException here even when no host
        /// is bound.
        /// </summary>
        public static void DisplaySaam(NotificationKind id, NormeRex.PlugIns.SaamMessageType type, bool canClose, bool canStopShowing, String message, String commandName = null,
                                       params Action<string>[] linkActions)
        {
            DisplaySaam(id.Id, type, canClose, canStopShowing, message, commandName, linkActions);
        }

        /// <summary>
        /// The commandName stored in the settings is what Remove(String) later matches, and
        /// linkActions are passed through unchanged to the host.
        /// </summary>
        public static void DisplaySaam(Guid id, NormeRex.PlugIns.SaamMessageType type, bool canClose, bool canStopShowing, String message, String commandName = null,
                                       params Action<string>[] linkActions)
        {
            EnqueueAddSaam(new NormeRex.PlugIns.Interfaces.Desktop.SaamSettings(id , type, canClose, canStopShowing, message, commandName, linkActions));
        }

        #region Get all known notifications
        public static IEnumerable<NotificationKind> GetKnownNotifications()
        {
            Type nkType = typeof(NotificationKind);
            // FieldType must equal NotificationKind exactly, which excludes the string fields;
            // GetValue(null) works because the fields are static. Reflection does not guarantee
            // field order, so callers should not rely on the sequence of these entries.
            IEnumerable<NotificationKind> staticNotificationKinds = typeof(SaamProvider).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == nkType).Select(f => f.GetValue(null)).Cast<NotificationKind>();
            // Plug-in entries are wrapped in new NotificationKind objects, and because the query
            // is deferred the plug-in list is read again on every enumeration.
            IEnumerable<NotificationKind> dynamicNotificationKinds = PluginSaamMessageInfo.GetKnownNotifications().Select(n => new NotificationKind(n.Id, n.Description));
            // Nothing is evaluated until the result is enumerated; static kinds come first, then
            // plug-in kinds, and duplicate ids are not removed.
            return staticNotificationKinds.Concat(dynamicNotificationKinds);
        }
        #endregion

        #region Remove SAAM message
        // CommandName that needs to be removed.
        public static void Remove(String commandName)
        {
            // Same single-read pattern as EnqueueAddSaam; with no bound host the removal is
            // ignored.
            ISaamHostControl saamHostControlLocal = saamHostControl;
            if (saamHostControlLocal == null)
            {
                return;
            }
            saamHostControlLocal.RemoveByCommandName(commandName);
        }

        // ID of the SAAM that should be removed.
        public static void Remove(NotificationKind notificationKind)
        {
            ISaamHostControl saamHostControlLocal = saamHostControl;
            if (saamHostControlLocal == null)
            {
                return;
            }
            // notificationKind is dereferenced only after a host is found, so a null argument
            // throws only while a host is bound.
            saamHostControlLocal.RemoveById(notificationKind.Id);
        }

        // ID (not as NotificationKind but as Guid) of the SAAM that should be removed.
        public static void Remove(Guid id)
        {
            ISaamHostControl saamHostControlLocal = saamHostControl;
            if (saamHostControlLocal == null)
            {
                return;
            }
            // Identical to the NotificationKind overload, for ids held only as Guid values such as
            // those from plug-ins.
            saamHostControlLocal.RemoveById(id);
        }
        #endregion
    }
}
