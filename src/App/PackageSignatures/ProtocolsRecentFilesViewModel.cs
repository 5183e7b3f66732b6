/*
 * Gives the shared recent-files list the protocol item type and title, and lets a protocol launch
 * only after a security check and an approval check.
 */
namespace App.PackageSignatures
{
    using System;
    using NormeRex.Desktop.Security;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Notifications;

    /// <summary>
    /// Lists the recently used protocols.
    /// </summary>
    internal class ProtocolsRecentFilesViewModel : RecentFilesViewModelBase
    {
        public ProtocolsRecentFilesViewModel(IDependencyContainer container):base(container){}

        protected override ItemType Type => ItemType.Protocol;

        public override string Title => "Protocols";

        protected override bool CanLaunch(string path)
        {
            // Approval is checked only if security allows the operation; false makes the base
            // class skip the launch.
            return EnhancedSecurity.CanPerformOperation(Operations.LaunchProtocol, true, true) ? 
                ElectronicSignatures.ValidateProtocolApproval(path, true) : 
                false;
        }

    }
}
