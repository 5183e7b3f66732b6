/*
 * Checks that the Enhanced Security configuration agrees with the licence, and launches the
 * external security tools. Init builds a fresh configuration. If security is enabled but the
 * application context reports no licence, Init asks the user, runs the setup wizard with /disable
 * and waits for it, then rebuilds the configuration and checks again. Each build replaces the held
 * configuration, so the report protection getters read whatever the last build produced and need
 * Init to have run first. All three launch methods share one helper. It checks that the executable
 * exists, starts it, and can wait for a zero exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using NormeRex;
using NormeRex.Data;
using NormeRex.Data.Cells;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Security;
using NormeRex.Security.Files;

namespace App
{
	internal sealed class SecurityConfigurator : ISecurityConfigurator
	{
		//~ Private Fields ............................................................................................................

		private readonly SecurityConfigurationBuilder configurationBuilder;
		private readonly IApplicationContext securityApplicationContext;
		private readonly IMessageBoxManager messageBoxManager;
		private readonly INormeRexDesktopLocations locations;
		private readonly ILog log;

		/// <summary>
		/// Null until the first ReinitializeConfiguration call, then replaced whole by each later
		/// call.
		/// </summary>
		private NormeRex.Desktop.Security.SecurityConfiguration configuration;

		//~ Constructors ..............................................................................................................

		/// <summary>Security configurator class construction.</summary>
		internal SecurityConfigurator( SecurityConfigurationBuilder configurationBuilder,
		                               IApplicationContext  securityApplicationContext,
		                               IMessageBoxManager   messageBoxManager,
		                               ILicenseValidator    licenseValidator,
		                               INormeRexDesktopLocations locations,
		                               ILog                 log )
		{
			// Each dependency that is kept is checked for null, so a missing one fails at
			// construction rather than on first use.
			if (configurationBuilder is null)
				throw new ArgumentNullException(nameof(configurationBuilder));

			this.configurationBuilder        = configurationBuilder;
			this.securityApplicationContext  = securityApplicationContext  ?? throw new ArgumentNullException(nameof(securityApplicationContext));
			this.messageBoxManager          = messageBoxManager          ?? throw new ArgumentNullException(nameof(messageBoxManager));
			this.locations                   = locations                   ?? throw new ArgumentNullException(nameof(locations));
			this.log                         = log                         ?? throw new ArgumentNullException(nameof(log));
		}

		//~ Private Properties ........................................................................................................

		/// <summary>The configuration builder.</summary>
		private SecurityConfigurationBuilder ConfigurationBuilder
		{
			get { return configurationBuilder; }
		}

		/// <summary>Security application context.</summary>
		private IApplicationContext SecurityApplicationContext
		{
			get { return securityApplicationContext; }
		}

		/// <summary>Message box manager.</summary>
		private IMessageBoxManager MessageBoxManager
		{
			get { return messageBoxManager; }
		}

		private INormeRexDesktopLocations Locations
		{
			get { return locations; }
		}

		/// <summary>Log used for debugging, diagnostics, and logging exceptions.</summary>
		private ILog Log
		{
			get { return log; }
		}

		private NormeRex.Desktop.Security.SecurityConfiguration Configuration
		{
			get { return configuration; }
			set { configuration = value; }
		}

		//~ Public Methods ............................................................................................................

		public bool Init(Window ownerWindow, bool suppressNotifications = false)
		{
			// ApplicationUserMessageException passes through to the caller unchanged. Any other
			// exception is logged as fatal and turned into false.
			try
			{
				return AttemptSecurityInitialization(ownerWindow, suppressNotifications);
			}
			catch (ApplicationUserMessageException)
			{
				throw;
			}
			catch ( Exception e )
			{
				Log.Fatal("SecurityConfigurator.Init crashed.", e);
				return false;
			}
		}

		//~ Private Methods ...........................................................................................................

		/// <param name="ownerWindow">The parent window.</param>
		/// <param name="suppressNotifications">Defines whether to show security initialization error notifications.</param>
		/// <returns><c>True</c> if the security configuration matches the license state, or <c>false</c> otherwise.</returns>
		private bool AttemptSecurityInitialization(Window ownerWindow, bool suppressNotifications = false)
		{
			// A fresh build on every attempt, so changes an external tool made since the last
			// check are seen.
			ReinitializeConfiguration();

			//
			// If we detect a mismatch between the configuration state and the license
			// state we will inform the user.
			//
			var incompleteSecuritySetup = IsSecurityIncompletelyEnabled();

			// A consistent setup returns true at once. With notifications suppressed, an
			// inconsistent one returns false without prompting or changing anything. Example:
			// security enabled, no licence and suppressNotifications true gives false.
			if ( !incompleteSecuritySetup || suppressNotifications )
			{
				return !incompleteSecuritySetup;
			}

			var result = NotifyUserOfInvalidLicenseWithEnabledSecurity(ownerWindow);

			// Any result other than OK leaves security as it is and reports failure.
			if (result != MessageBoxResult.OK)
			{
				return false;
			}

			// The wizard's own messages are suppressed and the call waits for it, so success here
			// means the wizard exited with code 0.
			var configuredSecuritySucessfully = LaunchSecuritySetup(suppressNotifications: true, synchronous: true, args: new[] { "/disable" });

			// A failed disable only warns the user; the recheck below still decides the result.
			if (!configuredSecuritySucessfully)
			{
				WarnUserOfInvalidSecurityConfiguration(ownerWindow);
			}

			//
			// Recheck the security state.
			//
			ReinitializeConfiguration();

			// True only if the rebuilt configuration is now disabled or the context now reports a
			// licence.
			return !IsSecurityIncompletelyEnabled();
		}

		private MessageBoxResult NotifyUserOfInvalidLicenseWithEnabledSecurity(Window ownerWindow)
		{
			return MessageBoxManager.Show(
				"Enhanced Security is enabled but a valid license cannot be found. If you continue the Enhanced Security functionality will be disabled.",
				"Enhanced Security Not Supported",
				MessageBoxButton.OKCancel,
				MessageBoxImage.Exclamation,
				owner: ownerWindow);
		}

		private bool IsSecurityIncompletelyEnabled()
		{
			// Disabled security never counts as incomplete, whatever the licence state.
			return Configuration.Enable && !SecurityApplicationContext.IsLicensed;
		}

		private void WarnUserOfInvalidSecurityConfiguration(Window ownerWindow)
		{
			Log.Warn("Enhanced Security could not be disabled.");

			var result = MessageBoxManager.Show(
				"Enhanced Security could not be disabled. Please see detailed information in the application log.",
				"Security Operation Failed",
				MessageBoxButton.OK,
				MessageBoxImage.Hand,
				owner: ownerWindow);
		}

		private void ReinitializeConfiguration()
		{
			// Extended data is not imported. The result replaces any earlier configuration.
			Configuration = ConfigurationBuilder.Build(importExtendedData: false);
		}

		/// <summary>
		/// Null when either security as a whole or report protection is disabled; otherwise the
		/// configured password.
		/// </summary>
		public string GetReportProtectionPassword()
		{
			if (!Configuration.Enable)                return null;
			if (!Configuration.ReportProtection.Enabled) return null;

			return Configuration.ReportProtection.Password;
		}

		public ReportProtectWord GetWordProtectionLevel()
		{
			// Unlike the password, this ignores whether security or report protection is enabled
			// and reads the flag directly.
			return Configuration.ReportProtection.WordProtectReportElementsOnly ? ReportProtectWord.ReportElementsOnly : ReportProtectWord.AllContent;
		}

		public bool LaunchSecuritySetup(bool suppressNotifications = false, bool synchronous = false, params string[] args)
		{
			return LaunchSecuritySetupApplication(Locations.SecurityWizardAppPath, "Security Setup Wizard", suppressNotifications, synchronous, args);
		}

		public void LaunchSecurityConfigurationSummary(bool suppressNotifications = false, bool synchronous = false)
		{
			// The launch outcome is not returned. Failures show only in the log and, unless
			// suppressed, in a message box.
			var success = LaunchSecuritySetupApplication(Locations.SecuritySummaryAppPath, "Security Configuration Summary", suppressNotifications, synchronous);
		}

		public void LaunchSecurityManagement(bool suppressNotifications = false, bool synchronous = false, params string[] args)
		{
			var success = LaunchSecuritySetupApplication(Locations.SecurityManagementAppPath, "Security Management", suppressNotifications, synchronous, args);
		}

		private bool LaunchSecuritySetupApplication(string path, string applicationName, bool suppressNotifications, bool synchronous, params string[] args)
		{
			// A missing executable is logged with its expected path and, unless suppressed,
			// reported to the user without the path. Nothing is started.
			if (!File.Exists(path))
			{
				var    message = $"Failed to locate {applicationName} executable.";
				string logMessage = $"{message} Expected location: {path}";

				Log.Error(logMessage);

				if (!suppressNotifications)
				{
					var result = MessageBoxManager.Show(
						message,
						"Enhanced Security",
						MessageBoxButton.OK,
						MessageBoxImage.Hand,
						owner: null);
				}

				return false;
			}

			try
			{
				// Arguments are joined with single spaces. With no arguments, params supplies an
				// empty array and the joined string is empty; { "/disable" } becomes "/disable".
				var startInfo = new ProcessStartInfo
				{
					FileName = path,
					Arguments = string.Join(" ", args)
				};

				var process = new Process { StartInfo = startInfo, EnableRaisingEvents = true };
				var started = process.Start();

				// Synchronous launches block the calling thread until the tool exits and succeed
				// only on exit code 0. Asynchronous launches succeed as soon as Start returns.
				if (synchronous)
				{
					process.WaitForExit();
					return (process.ExitCode == 0);
				}

				return true;
			}
			catch ( Exception e )
			{
				// Any exception from starting or waiting is logged and, unless suppressed,
				// reported by application name. The launch then counts as failed.
				Log.Error("Failed to launch " + applicationName + " application. Unexpected exception occurred.", e);

				if (!suppressNotifications)
				{
					var result = MessageBoxManager.Show(
						"Failed to launch " + applicationName + ".",
						"Enhanced Security",
						MessageBoxButton.OK,
						MessageBoxImage.Hand,
						owner: null);
				}

				return false;
			}
		}
	}
}
