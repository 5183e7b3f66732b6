namespace App.PackageSignatures
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;
    using GalaSoft.MvvmLight.Threading;
    using NormeRex.Desktop.Security;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Launcher;
    using NormeRex.PlugIns.Notifications;
    using NormeRex.PlugIns.Signatures;

    /// <summary>
    /// Base class for the lists of recently used files of a certain item type.
    /// </summary>
    internal abstract class RecentFilesViewModelBase : RecentListViewModelBase
    {
        private IPackageEditors PackageEditors { get; }
        private IRecentItems RecentItems { get; }
        private INotificationService PopupNotificationService => Container.Resolve<INotificationService>();
        protected ISecurityManagerClient EnhancedSecurity => Container.Resolve<ISecurityManagerClient>();
        protected IElectronicSignatures ElectronicSignatures => Container.Resolve<IElectronicSignatures>();
        private IExplorerSettings Settings => Container.Resolve<IExplorerSettings>();
        protected abstract ItemType Type { get; }

        protected abstract bool CanLaunch(string path);

        #region Construction


        /// <summary>
        /// Initializes a new instance of the <see cref="RecentFilesViewModelBase"/> class.
        /// </summary>
        /// <param name="container">The <see cref="IDependencyContainer"/> to resolve dependencies from.</param>
        protected RecentFilesViewModelBase(IDependencyContainer container): base(container)
        {
            PackageEditors = Container.Resolve<IPackageEditors>();
            RecentItems = Container.Resolve<IRecentItems>();
            // Fired from whatever thread changes the list; the handler marshals the refresh onto
            // the UI thread.
            RecentItems.RecentItemsChanged += CachedRecentItemsDataOnRecentItemsChanged;
        }

        #endregion

        #region Private

        /// <summary>
        /// Refreshes the items when the recent items list is modified.
        /// </summary>
        private void CachedRecentItemsDataOnRecentItemsChanged() => DispatcherHelper.CheckBeginInvokeOnUI(RefreshItems);

        /// <summary>
        /// Creates the list items from the most recent files of this item type.
        /// </summary>
        /// <returns>The collection of recent list items.</returns>
        protected override IEnumerable<RecentListItem> LoadItems()
        {
            return GetRecentFiles().Select(f => CreateAssayPackagePath(f));
        }

        /// <summary>
        /// Retrieves the recent files of this item type, limited to the configured count.
        /// </summary>
        /// <returns>The limited collection of recent file paths.</returns>
        private IEnumerable<string> GetRecentFiles()
        {
            // Only the first configured number of entries are shown; a count of zero shows an
            // empty list.
            return RecentItems.Get(Type).Take(Settings.RecentFilesCount);
        }

        private static RecentListItem CreateAssayPackagePath(string path)
        {
            return new RecentListItem(path, displayName: System.IO.Path.GetFileNameWithoutExtension(path), tooltip: path);
        }

        /// <summary>
        /// Executes a package when a LaunchCommand execution requested on a UI control bound to it.
        /// </summary>
        /// <param name="selectedItem">The selected item.</param>
        protected override void LaunchItem(string selectedItem)
        {
            // Order matters: a missing file is removed from the recent list before any security
            // check or approval prompt.
            if (!ValidateFileExistance(selectedItem))
            {
                return;
            }

            if (!CanLaunch(selectedItem))
            {
                return;
            }

            // Reached only when the file exists and the type-specific permission check has passed.
            PackageEditors.LaunchAssayPackage(selectedItem, String.Empty);
        }

        private bool ValidateFileExistance(string file)
        {
            if (System.IO.File.Exists(file))
            {
                return true;
            }

            ShowFileNotFoundMessage(file);
            // Deleting raises RecentItemsChanged, which refreshes this list without the removed
            // entry.
            RecentItems.Delete(file, Type);
            return false;
        }

        private void ShowFileNotFoundMessage(string file)
        {
            var msg = $"{System.IO.Path.GetFileName(file)} no longer exists. Item removed from the Recent list.";
            var notifica = PopupNotificationService.Show(msg, "File Not Found");
        }

        #endregion
    }
}
