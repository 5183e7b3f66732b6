/*
 * Backs a security logs screen with commands that open the audit trail and login log consoles and
 * archive both logs. Archiving runs through a settings dialog, a busy scope, the resolved
 * archiver, an audit entry describing the result, and finally Explorer showing the report file.
 * Console windows and the archive step both write their actions back into the audit trail through
 * AddEntry.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using NormeRex.Security.Common.UI;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using NormeRex.Security.Logs.UI;
using NormeRex.Security.SecurityManagement;
using NormeRex.Security.SecurityManagement.Transactions;
using IO=System.IO;

namespace App.Archiving
{
    internal partial class SecurityLogsViewModel : SecurityChildViewModel
    {
        private readonly ILogInLog logInLog;
        private readonly IAuditTrail auditTrail;

        private readonly SecurityManagementLogsConsole logsConsole;
        private readonly LogArchiver logsArchiver;
        private readonly bool canArchiveLogs;
        private readonly RelayCommand openAuditTrailCommand;
        private readonly RelayCommand openLoginLogCommand;
        private readonly RelayCommand openArchiveSettingsCommand;

        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        public SecurityLogsViewModel(IDependencyContainer container)
            : base(container)
        {
            logInLog = Container.Resolve<ILogInLog>();
            auditTrail = Container.Resolve<IAuditTrail>();
            logsArchiver = Container.Resolve<LogArchiver>();
            openAuditTrailCommand = new RelayCommand(OpenAuditTrail, CanOpenAuditTrail);
            openLoginLogCommand = new RelayCommand(OpenLoginLog, CanOpenLoginLog);
            openArchiveSettingsCommand = new RelayCommand(OpenSettings, CanOpenSettings);

            logsConsole = Container.Resolve<SecurityManagementLogsConsole>();
            // The archive permission is computed once, from settings the base constructor already
            // loaded. A level change made later does not affect this instance.
            canArchiveLogs = CurrentUserSettings.Level == UserLevel.SystemAdministrator;
        }

        private ILogInLog LogInLog { get { return logInLog; } }

        private IAuditTrail AuditTrail { get { return auditTrail; } }

        private SecurityManagementLogsConsole LogsConsole { get { return logsConsole; } }

        private LogArchiver LogsArchiver { get { return logsArchiver; } }

        public Boolean CanArchiveLogs { get { return canArchiveLogs; } }

        public RelayCommand OpenAuditTrailCommand { get { return openAuditTrailCommand; } }

        public RelayCommand OpenLoginLogCommand { get { return openLoginLogCommand; } }

        public RelayCommand OpenArchiveSettingsCommand { get { return openArchiveSettingsCommand; } }

        /// <summary>
        /// This is async void because it is a command handler. TryArchiveLogs catches every
        /// exception so none escapes unobserved.
        /// </summary>
        private async void OpenSettings()
        {
            var settings = Container.Resolve<ArchiveSettingsPresenter>();
            // ShowSettingsDialog returns a nullable bool, so both false and null (a cancelled or
            // closed dialog) abort here.
            if (settings.ShowSettingsDialog() != true)
                return;

            var location = settings.Settings;
            // The busy scope is disposed only after the awaited archive finishes or fails, so the
            // indicator stays up for the whole operation.
            using (BeginBusy("Archiving logs..."))
            {
                await TryArchiveLogs(location);
            }
        }

        /// <summary>
        /// Failures are logged with the exception and reported to the user in a message box rather
        /// than rethrown.
        /// </summary>
        private async Task TryArchiveLogs(LogCleanupOptions archiveLocation)
        {
            try
            {
                await ArchiveLogs(archiveLocation);
            }
            catch (Exception ex)
            {
                Log.Error("Failed to archive security logs.", ex);
                MessageBoxManager.Show("Failed to archive the security logs. No records were deleted or modified. Please see application logs for more information.", "Archive Logs Failed", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async Task ArchiveLogs(LogCleanupOptions archiveLocation)
        {
            // The audit entry is written before Explorer opens. If starting Explorer throws, the
            // archive is still recorded but the user sees the failure message.
            var result = await LogsArchiver.ArchiveLogsAsync(archiveLocation);

            LogArchiveMessage(result);
            // The using block only disposes the returned Process handle. A null result from
            // Process.Start is allowed because using skips Dispose on null.
            using (Process.Start("explorer.exe", String.Format("/select, {0}", result.ReportFile))) {}
        }

        private void LogArchiveMessage(ArchiveReport archiveResult)
        {
            // For example, logs "Audit" with 12 records and "Login" with 5 give "12 Audit entries
            // and 5 Login entries". An empty Logs sequence gives an empty string.
            var itemTexts = String.Join(" and ", archiveResult.Logs.Select(c => String.Format("{0} {1} entries", c.RecordCount, c.Name)));
            AddEntry("Archive Logs", String.Format("{0} archived to {1}", itemTexts, archiveResult.ReportFile));
        }

        private void OpenAuditTrail()
        {
            if (AuditTrail == null)
                return;

            ExceptionHandler.Wrap(() =>
            {
                // AddEntry is passed as a callback so actions taken inside the console are
                // recorded in this audit trail.
                var configuration = new AuditLogConfiguration(LogConsoleType.AuditTrail, AuditTrail, AddEntry);
                LogsConsole.Display(configuration);
            });
        }

        private void OpenLoginLog()
        {
            if (LogInLog == null)
                return;

            ExceptionHandler.Wrap(() =>
            {
                var configuration = new AuditLogConfiguration(LogConsoleType.LoginLog, LogInLog, AddEntry);
                LogsConsole.Display(configuration);
            });
        }

        /// <summary>
        /// When no audit trail is resolved, the entry is dropped silently. This includes the
        /// archive summary from LogArchiveMessage.
        /// </summary>
        private void AddEntry(String action, String description)
        {
            var auditTrail = AuditTrail;
            if (auditTrail == null)
                return;

            auditTrail.AddEntry(CurrentUser.IdentityName, CurrentUser.UserId, action, description);
        }

    	/// <summary>
    	/// The settings command, and with it archiving, is enabled only for system administrators.
    	/// </summary>
    	private Boolean CanOpenSettings()
    	{
    		return CanArchiveLogs;
    	}
    }
}
