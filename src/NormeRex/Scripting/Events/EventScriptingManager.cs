/*
 * Runs a protocol's event scripts and turns what they return into result objects and user
 * notifications. The constructor resolves its services from a dependency container and fixes
 * licence and permission state once. PrepareExecutor builds a typed executor from the event
 * parameters. ExecuteEvent maps an event type to its model and runs the global and local scripts
 * through ScriptCodeExecutor. It converts each raw result into an EventExecutionResult and then
 * shows notifications for licence, permission or script failures. Per-event notifications are
 * removed before each run, so messages from an earlier run are cleared even when no script exists
 * now.
 */
using System;
using System.IO;

using NormeRex.Data.Helpers;
using NormeRex.DataCertification.Validator.Helpers;
using NormeRex.Data.Roslyn;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Saam;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;
using NormeRex.PlugIns.Scripts;
using NormeRex.Scripting.Events.EventModelParameters;
using NormeRex.Scripting.Events.EventModels;

namespace NormeRex.Scripting.Events
{
	public class EventScriptingManager
	{
		public EventScriptingManager(IDependencyContainer container, bool canExecuteScripts, bool executeInIsolation = true) 
		{
			if (container == null)
				throw new ArgumentNullException("container");

			ScriptFolderData = container.Resolve<IScriptFolderData>();
			SaamProvider = container.Resolve<ISaamProvider>();
			LicenseValidator = container.Resolve<ILicenseValidator>();
			EventParametersSource = container.Resolve<IEventParametersSource>();
			Log = container.Resolve<ILog>();

			CanExecuteScripts = canExecuteScripts;
			// If no licence validator is registered, this falls back to true, so scripts are not
			// blocked for licence reasons. The value is read once here, and later licence changes
			// are not seen by this instance.
			HasProLicense = LicenseValidator?.HasFeature(Features.Pro) ?? true;
			ScriptCodeExecutor = new ScriptCodeExecutor(container, executeInIsolation);
		}


		private	ISaamProvider               SaamProvider                { get; }
		private	ILicenseValidator           LicenseValidator            { get; }
		private IScriptFolderData           ScriptFolderData            { get; }
		private	IEventParametersSource      EventParametersSource       { get; }
		private	ILog                        Log                         { get; }
		private ScriptCodeExecutor          ScriptCodeExecutor          { get; }
		private	bool                        HasProLicense               { get; }

		public bool CustomEventExists
		{
			get { return EventExists(EventType.Custom); }
		}

		public bool EventExists(EventType eventType, EventDestinationType? destinationType = null)
		{
			try
			{
				// For example, EventType.Saved gives the filter "Saved.script.xml".
				string eventFilter = $"{eventType}.script.xml";
				return ScriptFolderData.EventExists(eventFilter, destinationType);
			}
			catch (DirectoryNotFoundException exception)
			{
				Log.Error(exception.Message, exception);
				return false;
			}

		}

		public bool              CanExecuteScripts           { get; }

		public EventScriptingExecutor<T> PrepareExecutor<T>(EventType eventType) where T : EventParametersBase, new()
		{
			// Clears any earlier initialization failure notice, so a successful prepare leaves
			// none on screen.
			SaamProvider.Remove(KnownNotifications.AssayEventScriptInitializationFailed);
			try
			{
				return new EventScriptingExecutor<T>(this,  EventParametersSource.GetEventParameters<T>(eventType));
			}
			catch (Exception exception)
			{
				HandleInitializationException(eventType, exception);
				// Callers get null when the parameters could not be built and must check for it.
				return null;
			}
		}
		
		private void HandleInitializationException(EventType eventType, Exception exception)
		{
			var errorMessage = $"Failed to initialize the parameters for {eventType} event.";
			Log.Error(errorMessage, exception);
			SaamProvider.Display(KnownNotifications.AssayEventScriptInitializationFailed, SaamMessageType.Error, true, false, errorMessage);
		}

		internal EventExecutionResults ExecuteEvent(EventType eventType, EventParametersBase eventParameters)
		{
			switch (eventType)
			{
				case EventType.Loaded:
					return ExecuteEvent<LoadedEventModel>(eventParameters, eventType);
				case EventType.PreCalculate:
					return ExecuteEvent<PreCalculateEventModel>(eventParameters, eventType);
				case EventType.Calculated:
					return ExecuteEvent<CalculatedEventModel>(eventParameters, eventType);
				case EventType.PreSave:
					return ExecuteEvent<PreSaveEventModel>(eventParameters, eventType);
				case EventType.Saved:
					return ExecuteEvent<SavedEventModel>(eventParameters, eventType);
				case EventType.PreExit:
					return ExecuteEvent<PreExitEventModel>(eventParameters, eventType);
				case EventType.Custom:
					return ExecuteEvent<CustomEventModel>(eventParameters, eventType);
				case EventType.PreRender:
					return ExecuteEvent<PreRenderEventModel>(eventParameters, eventType);
				// The imported variants reuse the PreSave and Saved models. The distinct eventType
				// is still passed, so script lookup and notification keys use the imported event's
				// own name.
				case EventType.PreSaveImported:
					return ExecuteEvent<PreSaveEventModel>(eventParameters, eventType);
				case EventType.SavedImported:
					return ExecuteEvent<SavedEventModel>(eventParameters, eventType);
				case EventType.ImportMeasurements:
					return ExecuteEvent<ImportMeasurementsEventModel>(eventParameters, eventType);
				default:
					// Any event type not listed above throws instead of running a script.
					throw new NotSupportedException("eventType is not supported.");
			}
		}

		private EventExecutionResults ExecuteEvent<TEventModel>(EventParametersBase eventParameters, EventType eventType) where TEventModel : EventBase
		{
			var results = ExecuteEventScripts<TEventModel>(eventParameters, eventType);
			// Results are turned into notifications only after both scripts have run.
			HandleEventExecutionResults(results, eventType);
			return results;
		}

		private EventExecutionResults ExecuteEventScripts<TEventModel>(EventParametersBase eventParameters, EventType eventType) where TEventModel : EventBase
		{
			// Notifications are cleared before the early returns below, so a run that finds no
			// script still removes stale warnings.
			PrepareExecution(eventType);

			// Overwrites whatever event type the caller set, so the existence checks and the
			// script run agree on the event.
			eventParameters.EventType = eventType;
			// Existence is checked before licence and permission. A protocol without local or
			// global scripts therefore never raises licence or permission notices.
			if (!EventExists(eventParameters.EventType, EventDestinationType.Local) && !EventExists(eventParameters.EventType, EventDestinationType.Global))
				return EventExecutionResults.FromResults(EventExecutionResult.WithoutScript(), EventExecutionResult.WithoutScript());

			if (!HasProLicense)
				return EventExecutionResults.ForEventLicenseRestriction();

			if (!CanExecuteScripts)
				return EventExecutionResults.ForReportPermissionDenied();

			var scriptExecutionResults = ScriptCodeExecutor.Execute<TEventModel>(eventParameters);

			// The doubled braces keep a literal {0} placeholder. "Saved (type: {0}):" then becomes
			// the prefix once the destination description is formatted in.
			string baseMessage = $"{eventType} (type: {{0}}):";

			var global = CreateEventExecutionResult<TEventModel>(scriptExecutionResults.GlobalResult, eventType, string.Format(baseMessage, EventDestinationType.Global.GetDescription()));
			var local = CreateEventExecutionResult<TEventModel>(scriptExecutionResults.LocalResult, eventType, string.Format(baseMessage, EventDestinationType.Local.GetDescription()));

			return EventExecutionResults.FromResults(global, local);
		}

		private void PrepareExecution(EventType eventType)
		{
			SaamProvider?.Remove(ScriptNotifications.Global[eventType]);
			SaamProvider?.Remove(ScriptNotifications.Local[eventType]);
		}

		private EventExecutionResult CreateEventExecutionResult<TEventModel>(ScriptExecutionResult scriptExecutionResult, EventType eventType, string messagePrefix) where TEventModel : EventBase
		{
			// Globals of another type yields null here, and the checks below tolerate that null
			// model.
			var eventModel = scriptExecutionResult.Globals as TEventModel;
			if (!scriptExecutionResult.Executed)
				return EventExecutionResult.WithoutScript();

			if (!scriptExecutionResult.Success)
			{
				// ImportMeasurements messages drop the prefix and carry only the formatted
				// inner-exception text.
				var message = eventType != EventType.ImportMeasurements ? $"{messagePrefix} Unable to execute script. " : "";

				message += ExceptionHelper.FormatInnerExceptionsMessage(scriptExecutionResult.Exception);
				Log.Error(message, scriptExecutionResult.Exception);

				return EventExecutionResult.FromError(message);
			}

			// A script can run without throwing and still report failure through Out.Error. The
			// default Roslyn stack trace is stripped from that text before it is logged.
			if (!string.IsNullOrEmpty(eventModel?.Out.Error))
			{
				var message = $"{messagePrefix} Unable to execute script. {ScriptingHost.RemoveDefaultRoslynStackTrace(eventModel.Out.Error)}";
				Log.Error(message);
				return EventExecutionResult.FromError(message);
			}

			// PostScriptAction runs only after execution succeeded and Out.Error is empty. Its
			// message is logged in full but shortened for display.
			if (eventModel != null && !eventModel.PostScriptAction(out var errorMessageFromPost))
			{
				var message = $"{messagePrefix} Unable to execute script. {errorMessageFromPost}";
				Log.Error(message);
				return EventExecutionResult.FromError(FormatMessageFromPost(message));
			}

			return EventExecutionResult.FromModel(eventModel);
		}

		private void HandleEventExecutionResults(EventExecutionResults executionResults, EventType eventType)
		{
			// Because && binds tighter than ||, this returns when the results are null or when
			// neither script exists.
			if (executionResults == null || !executionResults.GlobalExecutionResult.ScriptExists && !executionResults.LocalExecutionResult.ScriptExists)
				return;

			// The licence check comes before the permission check, and each one returns, so at
			// most one of these two notices is shown.
			if (!executionResults.IsLicenseValid)
			{
				SaamProvider?.Display(KnownNotifications.AssayEventProFeatureMissing, SaamMessageType.Error, true, false,
									  "This protocol uses event scripting. Your software license does not include support for script execution. " +
									  "<a>Upgrade your license to Pro</a> to enable script execution.", action => { LicenseValidator?.DisplayUpdateLicensePage(); });
				return;
			}

			if (executionResults.IsOperationForbidden)
			{
				SaamProvider?.Display(KnownNotifications.AssayEventScriptExecutionDenied, SaamMessageType.Error, true, false,
									  "This protocol uses report scripting. You do not have permission to execute scripts. Please contact your system administrator for more information.");
				return;
			}

			// Script failures are shown as warnings under separate global and local keys, so both
			// can appear for the same event.
			if (executionResults.GlobalExecutionResult.ScriptExists)
				if (!executionResults.GlobalExecutionResult.IsSuccess)
					SaamProviderDisplayMessage(ScriptNotifications.Global[eventType], executionResults.GlobalExecutionResult.ErrorMessage);

			if (executionResults.LocalExecutionResult.ScriptExists)
				if (!executionResults.LocalExecutionResult.IsSuccess)
					SaamProviderDisplayMessage(ScriptNotifications.Local[eventType], executionResults.LocalExecutionResult.ErrorMessage);
		}

		private void SaamProviderDisplayMessage(NotificationKind notification, string message)
		{
			SaamProvider?.Display(notification, SaamMessageType.Warning, true, false, message);
		}

		private string FormatMessageFromPost(string message)
		{
			const int MaxToastLength = 250;
			// A 300-character message keeps its first 247 characters plus "...", giving exactly
			// 250. A message of exactly 250 characters is returned unchanged.
			return message.Length <= MaxToastLength ? message : $"{message.Substring(0, MaxToastLength - 3)}...";
		}
	}
}
