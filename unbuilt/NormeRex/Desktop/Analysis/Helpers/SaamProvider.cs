/*
 * Defines the known notification kinds and routes display and removal requests to one shared
 * SaamHostControl. NotificationKind pairs a fixed Guid with an optional description. The public
 * static fields list the application's kinds, and GetKnownNotifications finds them by reflection
 * and appends the kinds reported by plugins. BindSaamHost must set the host before DisplaySaam or
 * Remove(string) are called, since those use it directly, while the Guid-based Remove overloads
 * return silently while no host is bound. DisplaySaam packs its arguments into SaamSettings and
 * enqueues them on the host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using NormeRex.Common.Desktop.Saam;
using NormeRex.PlugIns;

namespace NormeRex.Desktop.Analysis.Helpers
{
	public static class SaamProvider
	{
        /// <summary>
        /// Immutable identity for one kind of message: the Guid is what the host matches on, and
        /// the description is optional text that may be null.
        /// </summary>
        public class NotificationKind
        {
            private readonly Guid _id;
            private readonly string _description;

            /// <summary>
            /// The string is parsed with new Guid(string), so a malformed value throws
            /// FormatException when the type is initialized.
            /// </summary>
            public NotificationKind(string id, string description = null)
                : this(new Guid(id), description)
            { }

            public NotificationKind(Guid id, string description = null)
            {
                _id = id;
                _description = description;
            }

            public Guid Id {get { return _id; }}
            public string Description { get { return _description; } }
        }

		/// <summary>
		/// RemoveById matches on these Guids, so a kind must keep its value for removal to find
		/// messages shown under it.
		/// </summary>
		public static readonly NotificationKind TargetResultsLocationInvalid = new NotificationKind("79517B1D-E8CB-4113-A5E2-3CECB69EAF34", "Failed to save assay results using current Results Naming setting.");
		public static readonly NotificationKind ProtocolReadonly = new NotificationKind("4800760E-D203-4C25-9F23-1713412CCBF1");
        public static readonly NotificationKind RecalculationRequired = new NotificationKind("F3E6191F-7963-437A-925C-AA428CE1DECA", "Press \"Calculate\" to generate the results for the new settings.");
        public static readonly NotificationKind TemplateIsBeingEdited = new NotificationKind("8F83C277-1687-4B56-B0B9-BFDCA123037E", "Template.docx file has been opened for editing in Word/WordPad.");
		public static readonly NotificationKind MSWordLocked = new NotificationKind("8D869119-0DDD-4BE9-9AB5-F9B1A1C55BCB");
		public static readonly NotificationKind NoPrinters = new NotificationKind("35B77DD1-48BF-480F-BD9B-72CC76B7D306", "No printers are installed. Printing functions will not be available.");
		public static readonly NotificationKind ReportTemplateLocked = new NotificationKind("323FC11C-1ED9-49EF-ADEF-15FE8F620F90");
		public static readonly NotificationKind ReportTemplateUpdated = new NotificationKind("A72D0EA1-8281-4E1B-9E2B-D35386CEB7ED", "If the Template is open in another application it may not refer to the latest version.");
		public static readonly NotificationKind LicensedFeatureUnavailable = new NotificationKind("DA4484F2-9195-4686-9696-00116AD03C89");
		public static readonly NotificationKind LicenseSupportEndingSoon = new NotificationKind("FD7C7D1A-8E19-4343-99FA-6BDEDD7F10CF");
		public static readonly NotificationKind ApplicationUpdateFound = new NotificationKind("48FFAC2E-203D-4EFA-BAB2-33B332028EAD");
		public static readonly NotificationKind AnalysisControlInvalidFlagging = new NotificationKind("8D19D0CA-F3E7-4CA1-9CC4-647CBB30E597");
		public static readonly NotificationKind AnalysisControlInvalidFlagsRemoved = new NotificationKind("20AE429E-09D9-4E74-A9B4-0F67F370FB88");
		public static readonly NotificationKind TemporaryFolderLocked = new NotificationKind("1FFC4D10-DDFF-4DD9-97AC-16485E55E1D2");
		public static readonly NotificationKind PrintFailed = new NotificationKind("4C1A3F5F-7658-4C72-91BF-B90073C703E1");
		public static readonly NotificationKind ImportSampleIDsOverriden = new NotificationKind("BBD67981-20AC-4EEB-B5C7-2EF19736D6A8");
		public static readonly NotificationKind ImportContainerIDsOverriden = new NotificationKind("6D59E5BA-2325-415F-8F28-19B62FA4BE27");
		public static readonly NotificationKind ExportAborted = new NotificationKind("C577932F-F4ED-4F92-A641-4621ABDFDEAE");
        public static readonly NotificationKind ExportFileCouldNotBeFound = new NotificationKind("209F38EF-9142-4A10-BA56-2A5B821B768B");
        public static readonly NotificationKind AnalysisProFeatureMissing = new NotificationKind("D549916E-5094-4131-9317-B0E5C8A1E72A");

        /// <summary>
        /// Kinds created without a description, such as ProtocolReadonly, report a null
        /// Description.
        /// </summary>
        public static readonly NotificationKind FillAllUnusedSamples = new NotificationKind("583EE7AC-15B4-44F4-9015-B9C63C8CEC80", "Double-click on a position to fill the whole layout with the selected sample type.");
            

        /// <summary>
        /// A command name that can be passed to DisplaySaam and later to Remove(string), which
        /// removes by command name.
        /// </summary>
        public static readonly string LicenseSupportExpirationCommand = "LicenseSupportExpiration";
		public static readonly string ProtocolReadonlyKey = ProtocolReadonly.ToString();
        /// <summary>
        /// One static host shared by all callers; each BindSaamHost call replaces it.
        /// </summary>
        private static SaamHostControl hostControl;

		public static void BindSaamHost(SaamHostControl saamHostControl)
		{
			if (saamHostControl == null) throw new ArgumentNullException("saamHostControl");
			hostControl = saamHostControl;
		}
  
        private static void AddSaamToQueue(SaamSettings settings)
        {
            hostControl.EnqueueAddSaam(settings);
        }

        /// <summary>
        /// Forwards to the Guid overload using the kind's Id; linkActions may be empty.
        /// </summary>
        public static void DisplaySaam(NotificationKind id, SaamMessageType type, bool canClose,
                                       bool canStopShowing, string message, string commandName = null, params Action<string>[] linkActions)
        {
            DisplaySaam(id.Id, type, canClose, canStopShowing, message, commandName, linkActions);
        }

        public static void DisplaySaam(Guid id, SaamMessageType type, bool canClose,
                                       bool canStopShowing, string message, string commandName = null, params Action<string>[] linkActions)
        {
            AddSaamToQueue(new SaamSettings(id, type, canClose, canStopShowing, message, commandName, linkActions));
        }

        /// <summary>
        /// Reflection picks up every public static field of type NotificationKind, so a new field
        /// is listed without further changes. Plugin kinds are appended afterwards, and duplicate
        /// Ids are not filtered out. Both queries are deferred, so reflection and the plugin call
        /// run each time the result is enumerated.
        /// </summary>
        public static IEnumerable<NotificationKind> GetKnownNotifications()
        {
            var localNkinds = typeof(SaamProvider)
                     .GetFields(BindingFlags.Static | BindingFlags.Public)
                     .Where(fi => fi.FieldType == typeof (NotificationKind))
                     .Select(fi => fi.GetValue(null))
                     .Cast<NotificationKind>();

            var pluginNkinds = PluginSaamMessageInfo.GetKnownNotifications().Select(x => new NotificationKind(x.Id, x.Description));

            return localNkinds.Concat(pluginNkinds);
        }

		public static void Remove(string commandName) { hostControl.RemoveByCommandName(commandName); }

		public static void Remove(NotificationKind notificationKind)
		{
			if (hostControl == null) return; // plugin events are called before host's initialization
		    hostControl.RemoveById(notificationKind.Id);
		}

		public static void Remove(Guid id)
		{
            if (hostControl == null) return;
            hostControl.RemoveById(id);
		}

	    /// <summary>
	    /// Runs the action inline when already on the host's dispatcher thread; otherwise queues it
	    /// asynchronously at Normal priority and returns before it runs. With no host bound, the
	    /// action is dropped.
	    /// </summary>
	    private static void PerformOnUiThread(Action action)
	    {
            if (hostControl == null) return;
            if (hostControl.Dispatcher.Thread == Thread.CurrentThread)
            {
                action();
                return;
            }
            hostControl.Dispatcher.BeginInvoke(action, System.Windows.Threading.DispatcherPriority.Normal);
	    }
	}
}
