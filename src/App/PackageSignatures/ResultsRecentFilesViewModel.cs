/*
 * Gives the shared recent-files list the results item type and title, and opens a results file
 * only when the security manager allows it.
 */
namespace App.PackageSignatures
{
    using System;
    using NormeRex.Desktop.Security;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Notifications;

    /// <summary>
    /// Lists the recently used results.
    /// </summary>
    internal class ResultsRecentFilesViewModel : RecentFilesViewModelBase
    {
        public ResultsRecentFilesViewModel(IDependencyContainer container):base(container){}

        protected override ItemType Type => ItemType.Results;

        public override string Title => "Results";

        protected override bool CanLaunch(string path)
        {
            // No approval check follows here; false makes the base class skip opening.
            return EnhancedSecurity.CanPerformOperation(Operations.OpenResults, true, true);
        }

    }
}
