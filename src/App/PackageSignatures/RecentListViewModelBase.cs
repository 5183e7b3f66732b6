namespace App.PackageSignatures
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;
    using GalaSoft.MvvmLight.Threading;
    using NormeRex;
    using NormeRex.Common;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Launcher;


    internal abstract class RecentListViewModelBase : ViewModelBase
    {
        public abstract string Title { get; }
        protected abstract IEnumerable<RecentListItem> LoadItems();
        protected abstract void LaunchItem(string selectedItem);

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="RecentListViewModelBase"/> class.
        /// </summary>
        /// <param name="container">The <see cref="IDependencyContainer"/> to resolve dependencies from.</param>
        protected RecentListViewModelBase(IDependencyContainer container)
        {
            // Every subclass resolves its services from this container, so it must not be null.
            Container = container ?? throw new ArgumentNullException("container");
            LaunchCommand = new RelayCommand<string>(LaunchCommandExecute);
        }

        #endregion

        #region Private

        /// <summary>
        /// Gets the dependency container.
        /// </summary>
        protected IDependencyContainer Container { get; }

        private readonly ObservableCollection<RecentListItem> mItems = new ObservableCollection<RecentListItem>();

        /// <summary>
        /// Occurs after an item within <see cref="Items"/> was requested to be launched.
        /// </summary>
        public event Action<RecentListViewModelBase, string> ItemLaunched;

        /// <summary>
        /// Occurs when the items have been refreshed.
        /// </summary>
        public event Action<RecentListViewModelBase> ItemsRefreshed;

        private void DeliverLaunchCommand(string selectedItem) => ItemLaunched?.Invoke(this, selectedItem);

        private void DeliverItemsUpdated() => ItemsRefreshed?.Invoke(this);

        /// <summary>
        /// Executes the LaunchCommand for the selected item.
        /// </summary>
        /// <param name="selectedItem">The selected item to be launched.</param>
        private void LaunchCommandExecute(string selectedItem)
        {
            // ItemLaunched is raised even when LaunchItem declined to launch because the file was
            // missing or access was refused.
            LaunchItem(selectedItem);
            DeliverLaunchCommand(selectedItem);
        }

        #endregion

        #region Public 

        /// <summary>
        /// Gets the collection of hyper-links.
        /// </summary>
        public IEnumerable<RecentListItem> Items => mItems;

        /// <summary>
        /// Gets a value indicating whether the collection of hyper-links has any item or not.
        /// </summary>
        public bool HasItems => Items.Any();

        /// <summary>
        /// Gets a value indicating whether this instance has title or not.
        /// </summary>
        public bool HasTitle => !string.IsNullOrEmpty(Title);

        /// <summary>
        /// Gets the relay command shared among the hyper-links to request launching with.
        /// </summary>
        public RelayCommand<string> LaunchCommand { get; }

 
        #endregion
        #region Internal 

        /// <summary>
        /// Replaces the hyper-links with the collection of new set of items.
        /// </summary>
        public void RefreshItems()
        {
            // Materialized once so the comparison and the new contents use the same snapshot.
            var newItems = LoadItems().ToArray();
            // Skips the rebuild when nothing changed, so the bound list does not flicker or lose
            // its state.
            if (AreEqual(newItems))
            {
                return;
            }

            // The collection is cleared and refilled rather than replaced, so bindings to Items
            // stay attached.
            mItems.Clear();
            mItems.AddRange(newItems);
            RaisePropertyChanged(nameof(HasItems));
            DeliverItemsUpdated();
        }

        /// <summary>
        /// Given a new set of items, indicates whether or not the current item set and the new item set are identical.
        /// </summary>
        /// <param name="newItems">The new set of items to compare.</param>
        /// <returns>true if the item collections are identical; false otherwise.</returns>
        private bool AreEqual(IReadOnlyList<RecentListItem> newItems)
        {

            if (mItems.Count != newItems.Count)
            {
                return false;
            }
             // Counts are equal here, so Zip compares every pair; order counts, so a reordered
             // list counts as changed.
             return mItems.Zip(newItems, AreValuesEqual).All(b => b);
        }

        /// <summary>
        /// Determines if given list items are the same.
        /// </summary>
        /// <param name="a">A list item to compare.</param>
        /// <param name="b">The other list item to compare.</param>
        /// <returns>True if they are both the same value, false otherwise.</returns>
        internal static bool AreValuesEqual(RecentListItem a, RecentListItem b) => string.Equals(a.Value, b.Value);
        #endregion
    }
}
