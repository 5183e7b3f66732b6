/*
 * Checks whether the version stored in a loaded protocol is acceptable for the running
 * application, and reports a mismatch in a way that depends on which operation asked. The
 * constructor loads the protocol right away, so Parameters can be read as soon as the object
 * exists. All three public checks go through ValidateVersion and differ only in the handler they
 * pass. On failure, any SAAM message under the newer-version key is removed, the handler shows its
 * own notices, and false is returned.
 */
using NormeRex;
using NormeRex.Data;
using System;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Saam;

namespace ImportWizard
{
    internal class ProtocolVersionGuard
    {
        /// <summary>
        /// Placeholder {0} receives the protocol version and {1} the application version.
        /// </summary>
        private const string OutdatedApplicationVersion = "This file was created with a newer version of NormeRex Desktop (v{0}). The current installation is v{1}. Please upgrade to the newest version of the software to safely work with this file.";
        /// <summary>
        /// Placeholder {0} is a noun and {1} a past participle; for example "protocol" and
        /// "calculated" give "This protocol cannot be calculated".
        /// </summary>
        private const string IncorrectApplicationVersionRequired = "This {0} cannot be {1} because it was created with a newer version of the software than the currently installed version. Please upgrade to the newest version of the software to safely work with this file.";

        private readonly INotificationService notificationService;
        private readonly ISaamProvider saamProvider;
        private readonly ILog log;
        private readonly AssayConfigLoader assayContent;

        public ProtocolVersionGuard(INotificationService notificationService, ISaamProvider saamProvider, ILog log, AssayConfigLoader assayContent)
        {
            this.notificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
            this.saamProvider = saamProvider ?? throw new ArgumentNullException(nameof(saamProvider));
            this.log = log ?? throw new ArgumentNullException(nameof(log));
            this.assayContent = assayContent ?? throw new ArgumentNullException(nameof(assayContent));
            // This load runs after every argument has been null-checked, and Parameters.Version
            // depends on it for every later validation.
            AssayContent.LoadFromProtocol();
        }

        private static Version AppVersion => ApplicationInformation.Version;

        private INotificationService NotificationService => notificationService;

        private ISaamProvider SaamProvider => saamProvider;

        private ILog Log => log;

        private AssayConfigLoader AssayContent => assayContent;

        public ConfigParameters Parameters => AssayContent.Parameters;

        /// <summary>
        /// Used for a general check; on failure it only adds an Information message and shows no
        /// error notification.
        /// </summary>
        public bool ValidateProtocolVersion()
        {
            return ValidateVersion(ShowOutOfDateVersionNotification);
        }

        public bool ValidateCalculation()
        {
            return ValidateVersion(ShowIncorrectVersionOnCalculateNotification);
        }

        public bool ValidateSave()
        {
            return ValidateVersion(ShowIncorrectVersionOnSaveNotification);
        }

        private void AddSaamMessage(SaamMessageType type, string localizedMessageString) =>
            SaamProvider.Display(KnownNotifications.ProtocolCreatedInNewerVersion, type, false, false, localizedMessageString);

        /// <summary>
        /// Returns true without any side effect when the check passes; otherwise it logs both
        /// versions, clears the previous SAAM message under the same key, and then runs the handler
        /// with the protocol version.
        /// </summary>
        private bool ValidateVersion(Action<Version> handleVersionFullfillment)
        {
            Log.Debug($"Validating protocol version support.", null);

            if (PassValidation)
            {
                return true;
            }

            var protocolVersion = Parameters.Version;

            Log.Warn($"Protocol version validation failed. Protocol version: {protocolVersion}; App version: {AppVersion}.", null);
            // The removal runs on every failed check, so repeated checks do not stack messages
            // from earlier failures under this key.
            SaamProvider.Remove(KnownNotifications.ProtocolCreatedInNewerVersion);
            handleVersionFullfillment(protocolVersion);
            return false;
        }

        /// <summary>
        /// Passes when VersionAtMostComparer.IsAtMost returns true for the protocol version
        /// compared against the application version; the result is worked out again on each read.
        /// </summary>
        private bool PassValidation =>
            VersionAtMostComparer.IsAtMost(Parameters.Version, AppVersion);

        private void ShowOutOfDateVersionNotification(Version protocolVersion)
        {
            AddSaamMessage(SaamMessageType.Information, String.Format(OutdatedApplicationVersion, protocolVersion, AppVersion));
        }

        private void ShowIncorrectVersionOnCalculateNotification(Version protocolVersion)
        {
            Log.Warn("Calculate operation cancelled.", null);
            // Calculate and save failures raise an error notification and also add a Warning-level
            // SAAM message.
            var notification = NotificationService.Show("Incorrect version installed.", "Calculation Canceled", NotificationType.Error, null);

            // The protocol version is not part of this text; only the noun and the verb change
            // between the calculate and save messages.
            AddSaamMessage(SaamMessageType.Warning, String.Format(IncorrectApplicationVersionRequired, "protocol", "calculated"));
        }

        private void ShowIncorrectVersionOnSaveNotification(Version protocolVersion)
        {
            Log.Warn("Save operation cancelled.", null);
            var notification = NotificationService.Show("Incorrect version installed.", "File Not Saved", NotificationType.Error, null);

            AddSaamMessage(SaamMessageType.Warning, String.Format(IncorrectApplicationVersionRequired, "file", "saved"));
        }
    }
}
