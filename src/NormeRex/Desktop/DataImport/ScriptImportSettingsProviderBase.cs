using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Roslyn;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.Logging;
using System;
using System.Linq;

// ReSharper disable ConvertToAutoProperty
namespace NormeRex.Desktop.DataImport
{
	/// <summary>
	/// This base type exists to be a stub implementation for the WPF and Web versions of ImportMeasurements script settings provider.
	/// </summary>
	public abstract class ScriptImportSettingsProviderBase : IScriptImportSettingsProvider
	{
		#region Privates

		private readonly IAuthorizedOperations security;
		private readonly ILog log;

		#endregion // Privates

		#region Constructors

		/// <summary>
		/// Initializes a new instance of <see cref="ScriptImportSettingsProviderBase"/>.
		/// </summary>
		/// <param name="security">The <see cref="IAuthorizedOperations"/> instance.</param>
		/// <param name="log">The <see cref="ILog"/> instance.</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="security"/> is null or
		/// <paramref name="log"/> is null.
		/// </exception>
		protected ScriptImportSettingsProviderBase(IAuthorizedOperations security, ILog log)
		{
			this.security = security ?? throw new ArgumentNullException(nameof(security));
			this.log = log ?? throw new ArgumentNullException(nameof(log));
		}

		#endregion // Constructors

		#region Properties

		private IAuthorizedOperations Security => security;
		private ILog Log => log;

		#endregion // Properties

		#region Methods

		/// <summary>
		/// Gets the script import settings from <see cref="GetScriptConfig(EventDestinationType)"/>.
		/// </summary>
		/// <param name="type">The event destination type.</param>
		/// <returns>The <see cref="ImportMethodSettings"/> instance.</returns>
		public ImportMethodSettings GetSettings(EventDestinationType type)
		{
			// Without script permission no settings are returned for any destination type, so the
			// caller treats every destination as unavailable; the warning is logged once per call.
			if ( !ValidateSecurity() )
			{
				return null;
			}

			// A null config from the derived provider is a normal outcome, not an error: it is
			// logged at info level and reported as null so the caller can move to the next
			// destination.
			EventConfig script = GetScriptConfig(type);
			if ( script != null )
			{
				return ImportMethodSettings.Script(script);
			}

			Log.Info($"Event import is not executed for {type} destination type. The script config is not available.", Logging.Modules.DataImport);
			return null;
		}

		#endregion // Methods

		#region Protected methods

		/// <summary>
		/// Gets the script for <paramref name="type"/> from import configuration.
		/// </summary>
		/// <param name="type">The event destination type.</param>
		protected abstract EventConfig GetScriptConfig(EventDestinationType type);

		#endregion // Protected methods

		#region Helper methods

		/// <summary>
		/// Only the ExecuteScripts operation is checked; a false result is logged as a warning
		/// before GetSettings returns null.
		/// </summary>
		private Boolean ValidateSecurity()
		{
			if ( Security.CanPerformOperation(Operations.ExecuteScripts) )
			{
				return true;
			}
			Log.Warn("Event import failed. User do not have permission to execute scripts.", Logging.Modules.DataImport);
			return false;
		}

		#endregion // Helper methods
	}
}
