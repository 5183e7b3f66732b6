using System;
using System.Windows;
using NormeRex;
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Roslyn;
using NormeRex.Data.Xml;
using NormeRex.Desktop.DataImport;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Logging;
using NormeRex.DataCertification.Validator.Helpers;
using Logging = NormeRex.Desktop.Logging;

// ReSharper disable ConvertToAutoProperty
namespace ImportSupport
{
	/// <summary>
	/// Iterates over all destination types and tries executing the ImportScenario with Method defined in configuration for each destination.
	/// </summary>
	internal class EventImportScenarioEnumerator : ImportScenarioEnumeratorBase
	{
		#region Privates

		private readonly IScriptImportSettingsProvider settingsProvider;
		private readonly IMessageBoxManager messageBoxManager;
		private readonly IMainWindow mainWindow;
		private readonly Boolean suppressDialogs;
		private ImportScenario currentScenario;
		private readonly IImportMethodRef method;
		private Nullable<EventDestinationType> currentDestination;
		#endregion // Privates

		#region Constructors

		/// <summary>
		/// Initializes a new instance of <see cref="EventImportScenarioEnumerator"/>.
		/// </summary>
		/// <param name="provider">The <see cref="IImportMethodProvider"/> instance.</param>
		/// <param name="settingsProvider">The <see cref="IScriptImportSettingsProvider"/> instance.</param>
		/// <param name="messageBoxManager">The message box manager.</param>
		/// <param name="mainWindow">The main window for UI dialog owner in case of script error.</param>
		/// <param name="log">The <see cref="ILog"/> instance.</param>
		/// <param name="configuration">The <see cref="ImportConfiguration"/> instance.</param>
		/// <param name="suppressDialogs">true to suppress dialogs and proceed with import despite errors in plugin.</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="provider"/> is null or
		/// <paramref name="settingsProvider"/> is null or
		/// <paramref name="messageBoxManager"/> is null or
		/// <paramref name="log"/> is null or
		/// <paramref name="configuration"/> is null.
		/// </exception>
		public EventImportScenarioEnumerator(IImportMethodProvider provider, IScriptImportSettingsProvider settingsProvider, IMessageBoxManager messageBoxManager, IMainWindow mainWindow, ILog log, ImportConfiguration configuration, Boolean suppressDialogs)
			: base(provider, log, configuration)
		{
			this.settingsProvider = settingsProvider ?? throw new ArgumentNullException(nameof(settingsProvider));
			this.messageBoxManager = messageBoxManager ?? throw new ArgumentNullException(nameof(messageBoxManager));
			this.mainWindow = mainWindow;
			this.suppressDialogs = suppressDialogs;
			method = Provider[ImportMethod.Event];
		}

		#endregion // Constructors

		#region Properties

		private IScriptImportSettingsProvider SettingsProvider => settingsProvider;
		private IMessageBoxManager MessageBoxManager => messageBoxManager;
		private IMainWindow MainWindow => mainWindow;
		private Boolean SuppressDialogs => suppressDialogs;

		/// <inheritdoc/>
		public override ImportScenario Current => CurrentScenario;

		/// <summary>
		/// The <see cref="ImportScenario"/> that should be executed by the <see cref="ImportCommandBase"/>.
		/// </summary>
		private ImportScenario CurrentScenario { get => currentScenario; set => currentScenario = value; }

		/// <summary>
		/// The <see cref="IImportMethodRef"/> that is configured for script import.
		/// </summary>
		private IImportMethodRef Method => method;

		/// <summary>
		/// The current event destination or <c>null</c> to retry the same scenario.
		/// </summary>
		private Nullable<EventDestinationType> CurrentDestination { get => currentDestination; set => currentDestination = value; }

		#endregion // Properties

		#region Methods
		/// <inheritdoc />
		public override Boolean MoveNext(ref IImportResult result)
		{
			// The script import method is resolved once in the constructor; if it is missing,
			// every call ends the enumeration with an error result.
			if ( Method == null )
			{
				Log.Error("Event import method assembly could not be loaded.", Logging.Modules.DataImport);
				result = ImportResult.CreateError("Event import plugin was not loaded.", ImportMethod.None);
				return false;
			}

			// A script failure from the previous step offers a retry. Yes returns true without
			// touching CurrentScenario or CurrentDestination, so the same scenario runs again; No,
			// or suppressed dialogs, falls through to the next destination.
			if ( result is ImportScriptExecutionFailedResult scriptError )
			{
				if ( !SuppressDialogs )
				{
					if ( ShowMessageBox((String)scriptError.ErrorMessage) == MessageBoxResult.Yes )
					{
						// User wants to retry, so we keep executing import method with the same settings as before.
						return true;
					}
				}
			}

			ImportMethodSettings settings = GetMethodSettings();
			if ( settings == null )
			{
				return false;
			}
			// A new scenario is built only when a destination yields settings; retrying reuses the
			// previous instance.
			CurrentScenario = new ImportScenario(Method, settings);
			return true;
		}

		/// <summary>
		/// Skips destinations whose provider returns null settings, until one gives settings or the
		/// destinations run out. Ends after at most two destinations, so the loop always
		/// terminates.
		/// </summary>
		private ImportMethodSettings GetMethodSettings()
		{
			ImportMethodSettings settings = null;
			while ( settings == null )
			{
				CurrentDestination = GetNextDestination();
				if ( CurrentDestination == null )
				{
					return null;
				}
				settings = SettingsProvider.GetSettings(CurrentDestination.Value);
			}
			return settings;
		}

		/// <summary>
		/// Fixed order: Local first, then Global, then null to end. Because any other
		/// value gives null, a finished enumeration stays finished until Reset.
		/// </summary>
		private Nullable<EventDestinationType> GetNextDestination()
		{
			switch ( CurrentDestination )
			{
				case null:
					return EventDestinationType.Local;
				case EventDestinationType.Local:
					return EventDestinationType.Global;
				default:
					return null;
			}
		}

		private MessageBoxResult ShowMessageBox(String errorMessage)
		{
			String message = GetMessageBoxContent(errorMessage);
			// MainWindow may be null from the constructor, but GetTitle is called on it directly,
			// while only the owner uses the null-conditional operator; the title falls back to
			// "Import" when GetTitle returns null.
			return MessageBoxManager.Show(message, MainWindow.GetTitle() ?? "Import", MessageBoxButton.YesNo, MessageBoxImage.Warning, MainWindow?.Self);
		}

		private String GetMessageBoxContent(String errorMessage)
		{
			return String.Concat(
				"There was an error in the ImportMeasurements script (",
				CurrentDestination.GetDescription(),
				"):\r\n\r\n",
				errorMessage,
				"\r\n\r\nDo you want to retry? Press Yes to retry (after applying any fix) or press No to continue with alternative import methods.");
		}

		/// <inheritdoc />
		public override void Reset()
		{
			// Clearing the destination restarts the order at NewContainer. CurrentScenario is kept
			// from the previous run.
			CurrentDestination = null;
		}

		#endregion
	}
}
