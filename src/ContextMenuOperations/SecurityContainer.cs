using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Security;
using NormeRex.Security;

namespace ContextMenuOperations
{

    /// <summary>
    /// An internal container that extends the valid container to include security services.
    /// </summary>
    internal class SecurityContainer : global::NormeRex.Security.ElevatedContainer
    {

        /// <summary>
        /// Creates a new dependency container.
        /// </summary>
        public SecurityContainer()
        {

            // Registered before the security types so those registrations can resolve the
            // configuration; anonymous mode is off for the context menu operations.
            this.RegisterInstance(new ApplicationConfiguration("NormeRex Security Context Menu Operations", isAnonymousAllowed: false));

            this.RegisterSingleton<UserMessenger>();

            //
            // Extend the base container to support security operations
            //
            this.RegisterSecurityTypes();
            // Registered after RegisterSecurityTypes, so this mapping of ISecurityManagerClient is
            // the one used if that call also registers it.
            this.RegisterSingleton<ISecurityManagerClient, SecurityManagerClient>();

        }

    }

}
