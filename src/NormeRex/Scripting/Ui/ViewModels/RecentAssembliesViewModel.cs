/*
 * Builds the list of assemblies offered as recent picks in the script editor and keeps it
 * bindable. The constructor resolves the recent-items store and the assembly loader from the
 * container, then fills Assemblies once. Recent entries that load are collected first, and
 * configured references are then merged in as common items before the list is sorted by display
 * name. Anything matching an already added assembly is left out, and clearing recent items keeps
 * only the common entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.Xml.ScriptEditorConfiguration;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;

namespace NormeRex.Scripting.Ui.ViewModels
{
    public class RecentAssembliesViewModel : ViewModelBase
    {
        private readonly IDependencyContainer container;
        private readonly IRecentItems recentItems;
        private readonly AssemblyLoader loader;
        private ObservableCollection<RecentAssemblyViewModel> assemblies;
        private readonly ScriptEditorConfiguration editorConfiguration;
        private readonly ICommand clearRecentAssembliesCommand;

        
        public RecentAssembliesViewModel(IDependencyContainer container, AssemblyViewModel[] addedAssemblies, ScriptEditorConfiguration editorConfiguration)
        {
            // addedAssemblies is checked before container, so with both null the exception names
            // addedAssemblies; editorConfiguration may be null and only means no common
            // references.
            if (addedAssemblies == null) throw new ArgumentNullException(nameof(addedAssemblies));
            this.container = container ?? throw new ArgumentNullException(nameof(container));
            recentItems = container.Resolve<IRecentItems>();
            loader = container.Resolve<AssemblyLoader>();
            this.editorConfiguration = editorConfiguration;
            // Assemblies must be filled here, since ExcludeAllAssemblies and ClearRecentAssemblies
            // use it without a null check.
            LoadAssemblies(addedAssemblies);
            this.clearRecentAssembliesCommand = new RelayCommand(ClearRecentAssemblies);
        }

        private IDependencyContainer Container => container;
        private IRecentItems RecentItems => recentItems;
        private AssemblyLoader Loader => loader;

        /// <summary>
        /// Gets a collection of <c>RecentAssemblyViewModel</c> instances for the recently used assemblies,
        /// together with the <c>AssemblyReferences</c> defined in the <c>ScriptEditorConfiguration</c>, which are marked as common.
        /// Assemblies that are already added are left out.
        /// </summary>
        public ObservableCollection<RecentAssemblyViewModel> Assemblies
        {
            get => assemblies;
            // The private setter raises PropertyChanged, so the single assignment in
            // LoadAssemblies updates any binding.
            private set
            {
                assemblies = value;
                RaisePropertyChanged();
            }
        }

        public ICommand ClearRecentAssembliesCommand
        {
            get => clearRecentAssembliesCommand;
        }

        internal void ExcludeAllAssemblies()
        {
            // Each entry stays in the list and is only marked as not included.
            Assemblies.ForEach(t => t.IsIncluded = false);
        }

        private void LoadAssemblies(AssemblyViewModel[] addedAssemblies)
        {
            var items = this.GetRecentItems(addedAssemblies);
            this.PopulateDefaultReferences(items, addedAssemblies);
            // The sort runs after the merge, so common references and recent entries are
            // interleaved by DisplayName rather than grouped.
            Assemblies = new ObservableCollection<RecentAssemblyViewModel>(items.OrderBy(t => t.DisplayName));
        }

        private List<RecentAssemblyViewModel> GetRecentItems(AssemblyViewModel[] addedAssemblies)
        {
            var entries = RecentItems.Get(ItemType.Assembly);
            var items = new List<RecentAssemblyViewModel>();

            foreach (string entry in entries)
            {
                // The skip check runs before TryLoadAssembly, so already added entries are never
                // loaded.
                if (!IsAlreadyLoaded(addedAssemblies, entry))
                {
                    // Entries that fail to load are silently dropped, not shown as errors.
                    if (Loader.TryLoadAssembly(entry, out var loadedAssembly))
                    {
                        var viewModel = RecentAssemblyViewModel.CreateSuccessModel(loadedAssembly);
                        items.Add(viewModel);
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Matches by full path or by file name against display name, both case-insensitive; for
        /// example, entry C:\libs\Foo.dll is skipped when an added assembly has DisplayName "foo",
        /// even from another folder.
        /// </summary>
        private bool IsAlreadyLoaded(AssemblyViewModel[] addedAssemblies, string entryPath) 
            => addedAssemblies.Any(asm =>
                string.Equals(asm.Path, entryPath, StringComparison.OrdinalIgnoreCase) || string.Equals(asm.DisplayName, Path.GetFileNameWithoutExtension(entryPath), StringComparison.OrdinalIgnoreCase));


        /// <summary>
        /// Attempts to load assemblies that are mentioned in the <c>ScriptEditorConfiguration</c> settings.
        /// </summary>
        private void PopulateDefaultReferences(List<RecentAssemblyViewModel> items, AssemblyViewModel[] addedAssemblies)
        {
            // A missing configuration or a null reference list leaves the recent items unchanged.
            if (editorConfiguration?.AssemblyReferences is null) return;

            foreach (var reference in editorConfiguration.AssemblyReferences)
            {

                // Each reference is resolved through the loader by its Name, and references that
                // fail to load are skipped.
                if (Loader.TryLoadAssembly(reference.Name, out var loadedAssembly))
                {
                    var model = RecentAssemblyViewModel.CreateSuccessModel(loadedAssembly);

                    // is this reference already added?
                    if (addedAssemblies.Any(added => added.Equals(model))) continue;

                    // When a loaded recent entry equals this reference, that entry is reused, so
                    // the same assembly is not listed twice.
                    var existing = items.FirstOrDefault(t => t.Equals(model));

                    // was this reference previously loaded?
                    if (existing != null)
                    {
                        existing.MakeCommon();
                    }
                    else
                    {
                        // add this reference to the list
                        model.MakeCommon();
                        items.Add(model);
                    }
                }
            }

        }

        /// <summary>
        /// Clears the stored recent assembly entries, then removes from the list only the items not
        /// marked common.
        /// </summary>
        private void ClearRecentAssemblies()
        {
            RecentItems.Clear(ItemType.Assembly);
            // ToArray takes a snapshot, because removing from Assemblies while enumerating a query
            // over it would throw.
            var toRemove = Assemblies.Where(t => !t.IsCommon).ToArray();

            if (toRemove.Length < 1) return;

            toRemove.ForEach(t => Assemblies.Remove(t));
        }
    }
}
