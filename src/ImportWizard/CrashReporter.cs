/*
 * Turns an unhandled exception into a fatal log entry and, unless the launch parameters ask for no
 * app window, a modal error box. ReportCrash logs first. GetExceptionMessage then picks the text
 * and title from the exception's type. ShowMessage checks NoAppWin before ShowErrorMessageInternal
 * hands the text to the message box manager.
 */
using System;
using System.Windows;
using NormeRex.Desktop.Analysis;
using NormeRex.Desktop.Security;
using NormeRex.Security.Common.Exceptions;
using NormeRex;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.Data;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Logging;
using NormeRex.XmlTweaks;

namespace ImportWizard
{
	internal class CrashReporter
	{
		private readonly IMessageBoxManager _messageBoxManager;
		private readonly ILog _log;
		private readonly AnalysisLaunchParameters _launchParameters;

		public CrashReporter(IMessageBoxManager messageBoxManager, ILog log, AnalysisLaunchParameters launchParameters)
		{
			_messageBoxManager = messageBoxManager ?? throw new ArgumentNullException(nameof(messageBoxManager));
			_log = log ?? throw new ArgumentNullException(nameof(log));
			_launchParameters = launchParameters;
		}

		private IMessageBoxManager MessageBoxManager => _messageBoxManager;

		private ILog Log => _log;

		private AnalysisLaunchParameters LaunchParameters => _launchParameters;

		/// <summary>
		/// Read on every call; when NoAppWin is true no box is shown, but the fatal log entry in
		/// ReportCrash is still written.
		/// </summary>
		private bool ShowErrorMessages => !LaunchParameters.NoAppWin;

		public void ReportCrash(Exception exception)
		{
			// Logging happens before the message is built, so the full exception is recorded even
			// when the window is suppressed.
			Log.Fatal("Analysis app crashed, here is the detailed information:" + Environment.NewLine, exception);
			ShowMessage(GetExceptionMessage(exception, out var title), title);
		}

		/// <summary>
		/// Checks run in order: protocol tweak failures, then a lost authentication session, then
		/// known user-facing types whose Message is shown as is. Any other exception shows its
		/// whole ToString text, stack trace included. The title stays "NormeRex Analysis" except in
		/// the session case.
		/// </summary>
		private string GetExceptionMessage(Exception exception, out string title)
		{
			title = "NormeRex Analysis";

			var protocolTweaksException = exception as ProtocolTweaksInvalidException;
			if (protocolTweaksException != null)
			{
				// Only the file name, not its directory, appears in the message.
				var fileName = System.IO.Path.GetFileName(LaunchParameters.TweaksFilePath);
				var message = "After merging the protocol tweak file: " + fileName + " the configuration is invalid." +
				              Environment.NewLine + Environment.NewLine + protocolTweaksException.Message;
				return message;
			}

			if (exception is AuthenticationServiceCallException)
			{
				// This case is also logged at Error level, on top of the Fatal entry ReportCrash
				// has already written.
				Log.Error("Connection to the service was lost.", exception);
				title = "Session Connection Lost";
				return "Connection to the service was lost. Please log in again...";
			}

			if (exception is AssayPackageIOException || exception is AssayDataInvalidException ||
				exception is AnalysisInitializationException || exception is NotImplementedException ||
				exception is ApplicationUserMessageException || exception is SecurityManagerLoadException)
			{
				return exception.Message;
			}

			return $"Internal unexpected error occurred:{Environment.NewLine}{exception}";
		}

		public void ShowMessage(string message, string title = null)
		{
			if (ShowErrorMessages)
			{
				ShowErrorMessageInternal(message, title);
			}
		}

		private void ShowErrorMessageInternal(string message, string title = null)
		{
			// A null or empty title falls back to "Invalid Configuration"; ReportCrash always
			// passes a title, so only direct ShowMessage callers reach the fallback.
			var result = MessageBoxManager.Show(message, string.IsNullOrEmpty(title) ? "Invalid Configuration" : title,
				MessageBoxButton.OK, MessageBoxImage.Hand, null);
		}
	}
}
