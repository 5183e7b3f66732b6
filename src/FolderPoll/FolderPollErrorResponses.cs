/*
 * Supplies the fixed user-facing failure responses for Folder Poll conditions: unsupported
 * version, not installed, damaged configuration, missing permission and blocked access. Each
 * property pairs one constant message with a Response factory. The version and not-installed cases
 * use their own factories, and the other three share the generic failed one.
 */
namespace FolderPoll
{
    using NormeRex.PlugIns.External;

    internal static class FolderPollErrorResponses
    {
        // Response text/content.
        private const string InvalidVersionMessage = @"Folder Poll application version is not supported, please try updating the app and contact your administrator.";
        private const string NotInstalledMessage = @"The Folder Poll application is not currently installed.";
        private const string DamagedMessage = @"Folder Poll application is damaged or has invalid configuration, see Folder Poll logs for more information.";
        private const string AccessDeniedMessage = @"You do not have permission to configure Folder Poll, please contact your administrator and ask that they apply the Folder Poll Configuration Snippet provided.";
        private const string AccessBlockedMessage = @"Folder Poll cannot currently be accessed. If the Folder Poll Manager application is already open, please close it and try again. Otherwise, please check that Folder Poll is activated and configured correctly.";

        /// <summary>
        /// These are expression-bodied, so each read calls the factory again rather than returning
        /// a stored Response.
        /// </summary>
        public static Response InvalidVersionResponse => Response.InvalidVersion(InvalidVersionMessage);
        public static Response NotInstalledResponse => Response.ApplicationNotInstalled(NotInstalledMessage);
        /// <summary>
        /// Damaged, access-denied and access-blocked all come from CreateFailed, so among these
        /// three only the message text differs.
        /// </summary>
        public static Response DamagedResponse => Response.CreateFailed(DamagedMessage);
        public static Response AccessDeniedResponse => Response.CreateFailed(AccessDeniedMessage);
        public static Response AccessBlockedResponse => Response.CreateFailed(AccessBlockedMessage);
    }
}
