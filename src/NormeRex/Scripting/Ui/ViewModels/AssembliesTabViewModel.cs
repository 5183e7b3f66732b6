/*
 * Keeps the list of assemblies a script references and the namespaces it imports, and writes both
 * back onto the script. SetContext loads a script through UpdateAssemblies: the built-in Default
 * entries stay, assemblies found in the script's local folder are added as Protocol entries, then
 * the assemblies the script lists are added, then the script's namespaces are ticked, and any
 * namespace that no assembly provides is kept as a flagged extra. Users add assemblies from the
 * GAC, from files or from the recent list, remove them, or copy a file assembly and its local
 * dependencies into the script folder. GAC entries are enumerated on a background task started in
 * the constructor, and the first read of GacAssemblies blocks until that task ends. Ticking a
 * namespace sets HasChanges, but not while disableChangesFlagForOneTimeOperation is raised during
 * list rebuilds.
 */
namespace NormeRex.Scripting.Ui.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.GAC;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using global::Converters;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;
    using GalaSoft.MvvmLight.Threading;

    using Microsoft.Win32;

    using NormeRex.Common;

    using NormeRex.Data.Roslyn;
    using NormeRex.Data.Xml.Script;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Desktop;
    using NormeRex.PlugIns.Interfaces;
    using NormeRex.PlugIns.Saam;

    using Syncfusion.Windows.Tools.Controls;

    using ILocalSettingsProvider = NormeRex.PlugIns.Configuration.ILocalSettingsProvider;

    using Script = NormeRex.Data.Xml.Script.Script;

    public class AssembliesTabViewModel : ScriptTabViewModelBase
    {
        /// <summary>
        /// All assemblies shown in the tab, including Default ones. The filter set in the
        /// constructor decides which of them appear in AssembliesSource.
        /// </summary>
        private readonly FilterableObservableCollection<AssemblyViewModel> assemblies = new FilterableObservableCollection<AssemblyViewModel>();
        /// <summary>
        /// Filled by the background task from the constructor. Read it through GacAssemblies, which
        /// waits for that task, rather than through this field.
        /// </summary>
        private GacAssemblyViewModel[] gacAssemblies;
        /// <summary>
        /// Raised while code rebuilds or reselects namespace lists, so that IsIncluded changes
        /// caused by those rebuilds do not count as user edits in NamespacePropertyChanged.
        /// </summary>
        private bool disableChangesFlagForOneTimeOperation;
        /// <summary>
        /// Set to null once it has been awaited, so later reads of GacAssemblies do not wait again.
        /// </summary>
        private Task initializeGacItemsTask;
        private RecentAssembliesViewModel recentAssemblies;
        /// <summary>
        /// Script namespaces that match no namespace of any loaded assembly. They are kept so they
        /// still show in the list and are still saved.
        /// </summary>
        private readonly List<NamespaceViewModel> otherReferencedNamespaces = new List<NamespaceViewModel>();
        private readonly ObservableCollection<NamespaceViewModel> selectedNamespaces = new ObservableCollection<NamespaceViewModel>();

        private readonly IScriptFolderData scriptFolderData;
        private readonly INormeRexDesktopLocations locations;
        private readonly ICommonSettings commonSettings;
        private readonly IRecentItems recentItems;
        private readonly ILocalSettingsProvider localSettingsProvider;
        private readonly ISaamProvider saamProvider;
        private readonly AssemblyLoader loader;
        private readonly AssemblyNamespaceProvider assemblyViewModelFactory;

        private DropDownMenuItem commonMenuItem;
        private AssemblyViewModel selectedAssembly;
        private bool hideDefaultAssemblies;

        public AssembliesTabViewModel(IDependencyContainer container)
            : base(container)
        {
            this.AddAssemblyToProtocolCommand = new RelayCommand(this.AddAssemblyToProtocol);
            this.AddAssemblyCommand = new RelayCommand<AssemblyType>(this.AddAssembly);
            this.RemoveAssemblyCommand = new RelayCommand(this.RemoveAssembly);

            this.locations = container.Resolve<INormeRexDesktopLocations>();
            this.commonSettings = container.Resolve<ICommonSettings>();
            this.recentItems = container.Resolve<IRecentItems>();
            this.localSettingsProvider = container.Resolve<ILocalSettingsProvider>();
            this.saamProvider = container.Resolve<ISaamProvider>();
            this.scriptFolderData = container.Resolve<IScriptFolderData>();
            this.scriptFolderData.PathsUpdated += this.ScriptFolderDataPathsUpdated;

            this.loader = container.Resolve<AssemblyLoader>();
            this.assemblyViewModelFactory = new AssemblyNamespaceProvider(this.Loader, this.SaamProvider);

            // Enumerating and test-loading every GAC entry is slow, so it runs off the UI thread.
            // Its result is only read through InitializeGacAssemblies.
            this.initializeGacItemsTask = Task.Factory.StartNew(() => this.gacAssemblies = this.GetGacAssemblies());

            this.FillDefaultItems();

            // Default entries are filtered out only while HideDefaultAssemblies is true. Every
            // other entry always passes the filter.
            this.Assemblies.Filter = item => !this.HideDefaultAssemblies || item.AssemblyType != AssemblyType.Default;
        }

        private INormeRexDesktopLocations Locations => this.locations;
        private ICommonSettings CommonSettings => this.commonSettings;
        private IRecentItems RecentItems => this.recentItems;
        private ILocalSettingsProvider LocalSettingsProvider => this.localSettingsProvider;
        private ISaamProvider SaamProvider => this.saamProvider;
        private AssemblyLoader Loader => this.loader;
        private AssemblyNamespaceProvider AssemblyViewModelFactory => this.assemblyViewModelFactory;
        private FilterableObservableCollection<AssemblyViewModel> Assemblies => this.assemblies;
        /// <summary>
        /// Each read blocks until the GAC scan has finished, then marks the GAC entries that are
        /// already in the list before returning the array.
        /// </summary>
        private GacAssemblyViewModel[] GacAssemblies => this.InitializeGacAssemblies();

        public IEnumerable<AssemblyViewModel> AssembliesSource
        {
            get
            {
                return this.Assemblies.FilteredSource;
            }
        }

        public DropDownMenuItem CommonMenuItem
        {
            get
            {
                return this.commonMenuItem;
            }

            set
            {
                this.commonMenuItem = value;
            }
        }

        public AssemblyViewModel SelectedAssembly
        {
            get
            {
                return this.selectedAssembly;
            }

            // Changing the selection rebuilds the namespace list. Raising the flag for the whole
            // setter keeps that rebuild from setting HasChanges.
            set
            {
                this.disableChangesFlagForOneTimeOperation = true;
                this.Set(ref this.selectedAssembly, value);

                this.RaisePropertyChanged("NamespacesListCaption");
                this.RaisePropertyChanged("CanRemoveAssembly");

                this.UpdateNamespaceList();

                this.disableChangesFlagForOneTimeOperation = false;
            }
        }

        public bool HideDefaultAssemblies
        {
            get
            {
                return this.hideDefaultAssemblies;
            }

            set
            {
                // Returning early on an unchanged value avoids refiltering and rebuilding the
                // namespace list for nothing.
                if (this.hideDefaultAssemblies == value)
                {
                    return;
                }

                this.Set(ref this.hideDefaultAssemblies, value);

                // The filter reads HideDefaultAssemblies, so it must be reapplied after the value
                // changes. The namespace list is rebuilt as well, because default namespaces are
                // hidden under the same setting.
                this.Assemblies.UpdateFilteredCollection();

                this.UpdateNamespaceList();
            }
        }

        public bool CanRemoveAssembly
        {
            get
            {
                // This is false when nothing is selected, when a Default entry is selected, or
                // when the tab is read-only.
                if (this.SelectedAssembly == null)
                {
                    return false;
                }

                return this.SelectedAssembly.AssemblyType != AssemblyType.Default && !this.IsReadOnly;
            }
        }

        public ObservableCollection<NamespaceViewModel> SelectedNamespaces
        {
            get
            {
                return selectedNamespaces;
            }
        }

        public string NamespacesListCaption
        {
            get
            {
                // With no selection this gives "Namespaces (All):". That matches
                // UpdateNamespaceList, which lists the namespaces of every assembly when none is
                // selected.
                return "Namespaces (" + (this.SelectedAssembly == null ? "All" : this.SelectedAssembly.DisplayName) + "):";
            }
        }

        public ICommand AddAssemblyToProtocolCommand { get; }
        public ICommand AddAssemblyCommand { get; }
        public ICommand RemoveAssemblyCommand { get; }

        #region Initialization

        /// <summary>
        /// Runs on the background task. The loop takes GAC entries until GetNextAssembly returns a
        /// nonzero code. Entries that could not be built come back as null and are dropped, then
        /// the rest are de-duplicated and sorted by display name.
        /// </summary>
        private GacAssemblyViewModel[] GetGacAssemblies()
        {
            var list = new List<GacAssemblyViewModel>();

            var assemblyEnum = AssemblyCache.CreateGACEnum();
            IAssemblyName assemblyName;

            while (AssemblyCache.GetNextAssembly(assemblyEnum, out assemblyName) == 0)
            {
                list.Add(this.CreateGacViewModel(assemblyName));
            }

            return list.Where(item => item != null).Distinct().OrderBy(item => item.DisplayName).ToArray();
        }

        /// <summary>
        /// Rebuilds a full AssemblyName from the GAC entry's name, version, culture and public key
        /// token. An entry becomes null when the Loader cannot load its simple name or when any
        /// step throws, so one bad entry does not stop the scan.
        /// </summary>
        private GacAssemblyViewModel CreateGacViewModel(IAssemblyName assemblyName)
        {
            try
            {
                var name = new AssemblyName
                           {
                               Name = AssemblyCache.GetName(assemblyName),
                               Version = AssemblyCache.GetVersion(assemblyName),
                               CultureInfo = AssemblyCache.GetCulture(assemblyName)
                           };

                name.SetPublicKeyToken(AssemblyCache.GetPublicKeyToken(assemblyName));

                AssemblyDefinitionModel definitionModel;
                if (!this.Loader.TryLoadAssembly(name.Name, out definitionModel))
                {
                    return null;
                }

                return GacAssemblyViewModel.CreateSuccessModel(name);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Callers get the finished array with the Included flags brought up to date from the
        /// current list.
        /// </summary>
        private GacAssemblyViewModel[] InitializeGacAssemblies()
        {
            this.WaitGacInitializationIfNeeded();

            this.MarkIncludedGacAssemblies();

            return this.gacAssemblies;
        }

        /// <summary>
        /// The match needs both an equal display name (an ordinal, case-sensitive comparison) and
        /// an equal version. This step only ticks entries; it never unticks them.
        /// </summary>
        private void MarkIncludedGacAssemblies()
        {
            // mark the gac items that have already been added
            foreach (var assembly in this.Assemblies)
            {
                var gacItem = this.gacAssemblies.FirstOrDefault(item => string.Equals(item.DisplayName, assembly.DisplayName) && item.Version == assembly.Version);
                if (gacItem == null)
                {
                    continue;
                }

                gacItem.IsIncluded = true;
                // The GAC entry takes the list entry's type, so the browse dialog can show where
                // that assembly came from.
                gacItem.SetSource(assembly.AssemblyType);
            }
        }

        private void WaitGacInitializationIfNeeded()
        {
            // GetResult blocks until the task ends and rethrows any exception that escaped the
            // scan.
            this.initializeGacItemsTask?.GetAwaiter().GetResult();
            this.initializeGacItemsTask = null;
        }

        private void ScriptFolderDataPathsUpdated(object sender, EventArgs e)
        {
            // The event may be raised on another thread. CheckBeginInvokeOnUI runs
            // UpdateAssemblies at once on the UI thread, or queues it there from any other thread,
            // because the collections are bound to the UI.
            DispatcherHelper.CheckBeginInvokeOnUI(this.UpdateAssemblies);
        }

        private void FillDefaultItems()
        {
            // Each default reference is turned into a Default view model from its assembly name.
            // These entries survive every reload and ClearContent.
            var defaults = DefaultReferences.Assemblies.Select(item => this.AssemblyViewModelFactory.CreateAssemblyViewModel(AssemblyDefinitionModel.CreateFromAssemblyName(item.GetName()), AssemblyType.Default, false)).ToArray();
            this.Assemblies.AddRange(defaults);
        }

        /// <summary>
        /// Rebuilds the list for the current script: non-default entries are dropped, then
        /// Protocol, script and namespace state are added back in that order.
        /// </summary>
        private void UpdateAssemblies()
        {
            this.Assemblies.RemoveAll(item => item.AssemblyType != AssemblyType.Default);

            this.otherReferencedNamespaces.Clear();
            // Non-default namespaces are unticked first, so only the namespaces named in the
            // script end up ticked.
            this.Assemblies.SelectMany(item => item.Namespaces).Where(item => !item.IsDefault).ForEach(item => item.IsIncluded = false);

            this.AddLocalProtocolAssemblies();

            if (this.Script?.Assemblies != null)
            {
                var scriptAssemblies = this.Script.Assemblies.Select(item => item.Name).ToArray();

                this.AddAssemblies(scriptAssemblies, null);

                // AddAssemblies selects the last entry it added. Clearing the selection afterwards
                // makes the namespace list show all assemblies after a load.
                this.SelectedAssembly = null;
            }

            this.AddAssembliesAndNamespacesFromScript(this.Script);
            this.UpdateNamespaceList();
        }

        /// <summary>
        /// Does nothing when the script has no namespace list. Each script namespace is matched to
        /// a namespace of a loaded assembly by exact, case-sensitive name.
        /// </summary>
        private void AddAssembliesAndNamespacesFromScript(Script script)
        {
            if (script?.Namespaces == null)
            {
                return;
            }

            // Handlers are unhooked while IsIncluded is set here, so ticking the script's
            // namespaces does not set HasChanges. UpdateSelectedNamespaces hooks them again at the
            // end.
            this.UnhookSelectedNamespacesEvents();

            var namespaces = this.Assemblies.SelectMany(item => item.Namespaces).Where(item => item != null).ToArray();
            foreach (var scriptNamespace in script.Namespaces.Select(item => item.Name))
            {
                var existing = namespaces.FirstOrDefault(item => string.Equals(item.Name, scriptNamespace));

                if (existing != null)
                {
                    existing.IsIncluded = true;
                    continue;
                }

                // An unmatched namespace is kept as an included but corrupted entry. It is listed
                // with a warning and is still written back on save.
                this.otherReferencedNamespaces.Add(new NamespaceViewModel(scriptNamespace, false) { IsCorrupted = true, IsIncluded = true, CorruptedReasonMessage = "This namespace could not be mapped to any of the included assemblies and may cause the script to crash." });
            }

            this.UpdateSelectedNamespaces();
        }

        private void AddLocalProtocolAssemblies()
        {
            // Global scripts have no local assembly folder, so no Protocol entries are added for
            // them.
            if (this.DestinationType == EventDestinationType.Global)
            {
                return;
            }

            var protocolAssemblies = this.SearchForLocalAssemblies();
            this.Assemblies.AddRange(protocolAssemblies);
        }

        /// <summary>
        /// Entries for which Contains is already true are skipped. The method still returns every
        /// view model the factory made, and callers pass that list on to AddAssemblyPaths.
        /// </summary>
        private IEnumerable<AssemblyViewModel> AddAssemblies(string[] files, AssemblyType? assemblyType)
        {
            var viewModels = this.AssemblyViewModelFactory.CreateAssemblyViewModels(files, assemblyType);

            foreach (var viewModel in viewModels)
            {
                if (this.Assemblies.Contains(viewModel))
                {
                    continue;
                }

                this.Assemblies.Add(viewModel);
            }

            // Selects the last entry of the whole list, which is the last one added only if it was
            // not skipped as a duplicate.
            this.OnAddedOrRemoved(Assemblies.Last());
            return viewModels;
        }

        /// <summary>
        /// Rebuilds the namespace list, then selects the given entry, which rebuilds the namespace
        /// list again for that entry.
        /// </summary>
        private void OnAddedOrRemoved(AssemblyViewModel addedModel)
        {
            this.UpdateNamespaceList();

            if (addedModel != null)
            {
                this.SelectedAssembly = addedModel;
            }
        }

        #endregion

        #region Adding

        /// <summary>
        /// Only the GAC, File and Recent types can be added by the user; any other type throws. The
        /// recent-assemblies menu is rebuilt only after a confirmed dialog.
        /// </summary>
        private void AddAssembly(AssemblyType type)
        {
            var succeeded = false;
            switch (type)
            {
                case AssemblyType.Gac:
                    succeeded = this.AddGacAssemblies();
                    break;
                case AssemblyType.File:
                    succeeded = this.AddFileAssemblies();
                    break;
                case AssemblyType.Recent:
                    succeeded = this.AddRecentAssemblies();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, @"Not a valid type to add");
            }

            if (succeeded)
            {
                this.ReloadRecentAssembliesMenu();
            }
        }

        private bool AddGacAssemblies()
        {
            // The dialog edits the IsIncluded flags of the shared GAC entries directly. The flags
            // are only turned into list changes when the dialog returns true.
            var control = new BrowseAssembliesControl { DataContext = this.GacAssemblies, Margin = new Thickness(8, 8, 8, 0) };

            var success = this.ShowDialog(control, "Add Assemblies");
            if (success == true)
            {
                this.AddRemoveGacAssemblies();
            }

            return success == true;
        }

        private bool? ShowDialog(UserControl control, string title)
        {
            var dialog = this.Container.Resolve<DialogBase>();
            dialog.DataContext = control;
            dialog.Title = title;
            dialog.Owner = this.GetMainWindow();

            return dialog.ShowDialog();
        }

        /// <summary>
        /// Brings the list in line with the ticks in the dialog: ticked GAC entries missing from
        /// the list are added, and unticked ones are removed. A Default entry is never removed
        /// here, even if its GAC entry is unticked.
        /// </summary>
        private void AddRemoveGacAssemblies()
        {
            foreach (var gacAssembly in this.gacAssemblies)
            {
                if (gacAssembly.IsIncluded)
                {
                    if (!this.Assemblies.Any(item => string.Equals(item.DisplayName, gacAssembly.DisplayName) && item.Version == gacAssembly.Version))
                    {
                        var viewModel = this.AssemblyViewModelFactory.CreateAssemblyViewModel(gacAssembly.AssemblyName.ToString(), gacAssembly.AssemblyType, false);
                        this.Assemblies.Add(viewModel);
                    }
                }
                else
                {
                    var existing = this.Assemblies.FirstOrDefault(item => string.Equals(item.DisplayName, gacAssembly.DisplayName) && item.Version == gacAssembly.Version && item.AssemblyType != AssemblyType.Default);
                    if (existing != null)
                    {
                        this.Assemblies.Remove(existing);
                    }
                }
            }

            this.OnAddedOrRemoved(this.Assemblies.Last());
            // Only ticked entries that are not Default or Error are recorded as recent items.
            this.AddAssemblyPaths(this.gacAssemblies);
            this.HasChanges = true;
        }

        private bool AddFileAssemblies()
        {
            // The dialog opens in the folder used last time.
            var dialog = new OpenFileDialog { Multiselect = true, Filter = "Component Files|*.dll;*.tlb;*.olb;*.ocx;*.exe", InitialDirectory = this.LocalSettingsProvider.ScriptEditorLastSelectedAssemblyFolder };

            var success = dialog.ShowDialog(this.GetMainWindow());
            if (success == true)
            {
                var list = this.AddAssemblies(dialog.FileNames, AssemblyType.File);

                // FileName is the first of the selected files, so with a multi-selection the
                // folder of that first file is remembered.
                this.LocalSettingsProvider.ScriptEditorLastSelectedAssemblyFolder = Path.GetDirectoryName(dialog.FileName);
                this.AddAssemblyPaths(list);
                this.HasChanges = true;
            }

            return success == true;
        }

        private bool AddRecentAssemblies()
        {
            var control = new RecentAssembliesControl { DataContext = this.recentAssemblies };

            var success = this.ShowDialog(control, "Add Recent/Common Assemblies");
            if (success == true)
            {
                this.AddRecentAssembliesToProtocol(false);
            }
            else
            {
                // A cancelled dialog unticks everything in it, so ticks do not carry over to the
                // next time it opens.
                this.recentAssemblies.ExcludeAllAssemblies();
            }

            return success == true;
        }

        /// <summary>
        /// Adds every ticked recent entry that is not already listed, matching on display name and
        /// version. HasChanges is set even when nothing was ticked, but the menu is only reloaded
        /// when save is true and at least one entry was ticked.
        /// </summary>
        internal void AddRecentAssembliesToProtocol(bool save)
        {
            var included = this.recentAssemblies.Assemblies.Where(item => item.IsIncluded).ToArray();
            foreach (var model in included)
            {
                if (!this.Assemblies.Any(item => string.Equals(item.DisplayName, model.DisplayName) && item.Version == model.Version))
                {
                    var viewModel = this.AssemblyViewModelFactory.CreateAssemblyViewModel(model.DefinitionModel, model.AssemblyType, true);
                    this.Assemblies.Add(viewModel);
                }
            }

            this.OnAddedOrRemoved(Assemblies.Last());

            this.HasChanges = true;

            if (!included.Any())
            {
                return;
            }

            if (save)
            {
                this.ReloadRecentAssembliesMenu();
            }
        }

        internal void ReloadRecentAssembliesMenu()
        {
            // Rebuilt from the current list each time, so the recent items reflect what is already
            // added. The dropdown is only filled once CommonMenuItem has been set.
            this.recentAssemblies = new RecentAssembliesViewModel(this.Container, this.Assemblies.ToArray(), this.CommonSettings.ScriptEditorConfiguration);

            if (this.CommonMenuItem == null)
            {
                return;
            }

            // The menu is built from the recent entries, then a separator if there are any, then
            // the manage button. For example, two recent entries give four menu items, and none
            // gives only the manage button.
            var items = new ObservableCollection<ViewModelBase>(this.recentAssemblies.Assemblies);
            if (items.Count > 0)
            {
                items.Add(new SeparatorViewModel());
            }

            items.Add(new ManageButtonViewModel());

            this.CommonMenuItem.ItemsSource = items;
        }

        private void AddAssemblyPaths(IEnumerable<AssemblyViewModelBase> list)
        {
            foreach (var item in list.Where(item => item.IsIncluded && item.AssemblyType != AssemblyType.Default && item.AssemblyType != AssemblyType.Error).Select(item => item.Path))
            {
                this.RecentItems.Add(item, ItemType.Assembly);
            }
        }

        #endregion

        #region Removing

        /// <summary>
        /// Copies the selected file assembly into the script's local folder so that it becomes a
        /// Protocol entry. Default, Protocol and Error entries, and files that no longer exist on
        /// disk, are left alone.
        /// </summary>
        private void AddAssemblyToProtocol()
        {
            if (this.SelectedAssembly == null)
            {
                return;
            }

            if (this.SelectedAssembly.AssemblyType == AssemblyType.Default || this.SelectedAssembly.AssemblyType == AssemblyType.Protocol || this.SelectedAssembly.AssemblyType == AssemblyType.Error || !File.Exists(this.SelectedAssembly.Path))
            {
                return;
            }

            // The dependencies are collected without GAC assemblies and without assemblies already
            // loaded in this process. Dependencies already present in the local folder or the
            // installation folder are then dropped, so only files that really need copying reach
            // the prompt.
            var localFiles = this.GetReferencedAssembliesRecursive(this.SelectedAssembly.Path, true, true).ToList();
            this.AddLocalAssembliesRecursiveToList(localFiles);
            if (!this.PromptDependencies(localFiles))
            {
                return;
            }

            this.MoveCurrentAssemblyToLocalProtocol(localFiles);
        }

        /// <summary>
        /// The loader result is de-duplicated first. Any exception gives an empty array, which
        /// makes the later prompt skip itself and copy only the selected file.
        /// </summary>
        private AssemblyDefinitionModel[] GetReferencedAssembliesRecursive(string selectedAssemblyPath, bool returnValuesRecursive, bool removeProtocolAssemblies)
        {
            try
            {
                var recursive = this.Loader.GetReferencedAssembliesRecursive(selectedAssemblyPath).Distinct();

                if (returnValuesRecursive)
                {
                    recursive = recursive.Where(item => !RoslynHelpers.IsGacAssembly(item.DisplayName));
                }

                if (removeProtocolAssemblies)
                {
                    var currentDomainAssemblies = AppDomain.CurrentDomain.GetAssemblies();

                    // Drops a dependency when its display name equals, ignoring case, the full
                    // name of any assembly loaded in the current AppDomain.
                    recursive = recursive.Where(item => currentDomainAssemblies.All(customItem => !string.Equals(customItem.FullName, item.DisplayName, StringComparison.OrdinalIgnoreCase)));
                }

                return recursive.ToArray();
            }
            catch
            {
                return Array.Empty<AssemblyDefinitionModel>();
            }
        }

        private void AddLocalAssembliesRecursiveToList(List<AssemblyDefinitionModel> currentList)
        {
            if (Directory.Exists(scriptFolderData.LocalAssembliesFolder))
            {
                // remove local protocol - are already copied
                var enumerateFiles = Directory.EnumerateFiles(scriptFolderData.LocalAssembliesFolder);
                this.RemoveCoveredAssemblies(currentList, enumerateFiles);
            }

            // remove installation files
            var enumerateInstallationFiles = Directory.EnumerateFiles(Locations.InstallationFolder, "*", SearchOption.TopDirectoryOnly);
            this.RemoveCoveredAssemblies(currentList, enumerateInstallationFiles);
        }

        /// <summary>
        /// Stops early once nothing is left to match, so large folders are not scanned for no
        /// reason.
        /// </summary>
        private void RemoveCoveredAssemblies(List<AssemblyDefinitionModel> currentList, IEnumerable<string> instalationFiles)
        {
            foreach (var file in instalationFiles)
            {
                this.RemoveCoveredAssembly(currentList, file);

                if (!currentList.Any())
                {
                    return;
                }
            }
        }

        private void RemoveCoveredAssembly(List<AssemblyDefinitionModel> items, string filePath)
        {
            // A file covers a dependency when the dependency's FileName equals the file's name,
            // either with or without its extension, ignoring case. At most one dependency is
            // removed per file.
            var matchingItem = items.FirstOrDefault(customFile => string.Equals(customFile.FileName, Path.GetFileName(filePath), StringComparison.OrdinalIgnoreCase) || string.Equals(customFile.FileName, Path.GetFileNameWithoutExtension(filePath), StringComparison.OrdinalIgnoreCase));

            if (matchingItem != null)
            {
                items.Remove(matchingItem);
            }
        }

        /// <summary>
        /// An empty list returns true without asking. Yes keeps the list, No empties it so only the
        /// selected file is copied, and Cancel returns false so nothing is copied.
        /// </summary>
        private bool PromptDependencies(List<AssemblyDefinitionModel> items)
        {
            if (!items.Any())
            {
                return true;
            }

            var message = this.BuildDependenciesMessage(items);

            var result = this.Container.Resolve<IMessageBoxManager>().Show(message, "Event Script Editor", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            switch (result)
            {
                case MessageBoxResult.Cancel:
                    return false;
                case MessageBoxResult.No:
                    items.Clear();
                    break;
            }

            return true;
        }

        private void CreateLocalAssembliesFolderIfItDoesNotExist()
        {
            if (!Directory.Exists(this.scriptFolderData.LocalAssembliesFolder))
            {
                Directory.CreateDirectory(this.scriptFolderData.LocalAssembliesFolder);
            }
        }

        /// <summary>
        /// At most five file names are listed. For seven dependencies, the first five are shown one
        /// per line and " and others" is appended to the fifth.
        /// </summary>
        private string BuildDependenciesMessage(List<AssemblyDefinitionModel> items)
        {
            const int maxmp = 5;

            var names = items.Select(item => item.FileName).ToArray();
            var tail = false;

            if (names.Length > maxmp)
            {
                names = names.Take(maxmp).ToArray();
                tail = true;
            }

            var list = string.Join(Environment.NewLine, names);

            if (tail)
            {
                list += " and others";
            }

            return "The selected file depends on one or more assemblies that are not currently referenced:\n\n" + list + "\n\nWould you like to copy them to protocol as well?\nPress Yes to copy the assembly and its local dependencies, No to copy the selected assembly only, Cancel to cancel the copy operation";
        }

        private void MoveCurrentAssemblyToLocalProtocol(List<AssemblyDefinitionModel> localFiles)
        {
            // The copy keeps the original file name inside the local assemblies folder.
            var protFile = Path.Combine(scriptFolderData.LocalAssembliesFolder, Path.GetFileName(this.SelectedAssembly.Path));
            var movedAssembly = this.SelectedAssembly;

            // The entry is taken out of the list first. A successful save then reloads it from the
            // folder as a Protocol entry.
            this.Assemblies.Remove(movedAssembly);

            this.CreateLocalAssembliesFolderIfItDoesNotExist();

            // Dependencies and the selected file overwrite any files of the same name that are
            // already in the folder.
            localFiles.ForEach(item => File.Copy(item.Path, Path.Combine(scriptFolderData.LocalAssembliesFolder, Path.GetFileName(item.Path)), true));
            File.Copy(movedAssembly.Path, protFile, true);

            movedAssembly.Move(protFile);
            movedAssembly.SetSource(AssemblyType.Protocol);
            this.HasChanges = true;

            // When the save succeeds, the list is rebuilt from disk and the tab counts as
            // unchanged. When it fails, the entry stays removed from the list and HasChanges stays
            // true.
            if (this.TrySaveConfiguration(out _))
            {
                this.UpdateAssemblies();
                this.HasChanges = false;
            }

            // The copied assembly is found again by display name, ignoring case, because the
            // reload creates new view models.
            this.SelectedAssembly = this.Assemblies.FirstOrDefault(item => string.Equals(item.DisplayName, movedAssembly.DisplayName, StringComparison.OrdinalIgnoreCase));

            // The namespace checks of the old model are copied onto the reloaded one, so the copy
            // keeps the user's namespace choices. This is skipped when the lookup above found no
            // match.
            if (this.SelectedAssembly != null)
            {
                this.SelectAndRefreshNamespaces(movedAssembly);
            }
        }

        /// <summary>
        /// Namespace ticks are matched by name, ignoring case. Namespaces that exist only in the
        /// old model are ignored.
        /// </summary>
        private void SelectAndRefreshNamespaces(AssemblyViewModel referencedViewModel)
        {
            foreach (var referencedNamespace in referencedViewModel.Namespaces)
            {
                var sameSelectected = this.SelectedAssembly.Namespaces.FirstOrDefault(item => string.Equals(item.Name, referencedNamespace.Name, StringComparison.OrdinalIgnoreCase));
                if (sameSelectected != null)
                {
                    sameSelectected.IsIncluded = referencedNamespace.IsIncluded;
                }
            }
        }

        private void RemoveAssembly()
        {
            if (this.SelectedAssembly == null)
            {
                return;
            }

            // The position is saved before removal so that a neighbouring entry can be selected
            // afterwards.
            var index = this.Assemblies.IndexOf(this.SelectedAssembly);

            this.SelectedAssembly.IsIncluded = false; // force removing of namespaces

            if (this.SelectedAssembly.AssemblyType == AssemblyType.Protocol)
            {
                // Protocol entries are backed by a file in the local folder, so removing one
                // deletes that file from disk.
                File.Delete(this.SelectedAssembly.Path);
            }

            if (this.SelectedAssembly.AssemblyType == AssemblyType.Gac)
            {
                // The matching GAC entry is unticked so the browse dialog no longer shows it as
                // included.
                var gacItem = this.gacAssemblies?.FirstOrDefault(item => string.Equals(item.DisplayName, this.SelectedAssembly.DisplayName) && item.Version == this.SelectedAssembly.Version);
                if (gacItem != null)
                {
                    gacItem.IsIncluded = false;
                }
            }

            this.Assemblies.Remove(this.SelectedAssembly);

            this.HasChanges = true;

            if (this.Assemblies.Count > 0 && index > -1)
            {
                // For example, removing index 3 from four entries leaves three, so the new last
                // entry is selected. Removing index 1 selects the entry that moved up into index
                // 1.
                this.SelectedAssembly = this.Assemblies.Count <= index ? this.Assemblies.Last() : this.Assemblies[index];
            }

            this.ReloadRecentAssembliesMenu();
        }

        #endregion

        #region Namespaces

        /// <summary>
        /// With an assembly selected, only its namespaces are listed, defaults first and then by
        /// name. With no selection, the namespaces of all assemblies and the unmatched script
        /// namespaces are listed, without message items, ordered defaults first, then corrupted
        /// ones, then by name.
        /// </summary>
        private void UpdateNamespaceList()
        {
            // Rebuilding the list unhooks and rehooks the handlers, and the flag stops that
            // rebuild from counting as an edit. Clearing it at the end also clears a flag raised
            // by a caller.
            this.disableChangesFlagForOneTimeOperation = true;

            this.UnhookSelectedNamespacesEvents();
            this.SelectedNamespaces.Clear();

            if (this.selectedAssembly != null)
            {
                if (this.selectedAssembly.Namespaces != null)
                {
                    this.SelectedNamespaces.AddRange(this.selectedAssembly.Namespaces.Distinct().OrderByDescending(item => item.IsDefault).ThenBy(item => item.Name));
                }
            }
            else
            {
                var list = new List<NamespaceViewModel>();
                foreach (var assembly in this.Assemblies)
                {
                    if (assembly.Namespaces != null)
                    {
                        list.AddRange(assembly.Namespaces);
                    }
                }

                this.SelectedNamespaces.AddRange(list.Union(this.otherReferencedNamespaces).Distinct().Where(item => !item.IsMessageItem).OrderByDescending(item => item.IsDefault).ThenBy(item => !item.IsCorrupted).ThenBy(item => item.Name));
            }

            if (this.HideDefaultAssemblies)
            {
                // The matches are copied with ToArray before removing, because the collection
                // cannot change while it is being enumerated.
                this.SelectedNamespaces.Where(item => item.IsDefault).ToArray().ForEach(item => this.SelectedNamespaces.Remove(item));
            }

            this.UpdateSelectedNamespaces();

            this.disableChangesFlagForOneTimeOperation = false;
        }

        private void UpdateSelectedNamespaces()
        {
            this.SelectedNamespaces.ForEach(item => item.PropertyChanged += this.NamespacePropertyChanged);
        }

        private void UnhookSelectedNamespacesEvents()
        {
            this.SelectedNamespaces.ForEach(item => item.PropertyChanged -= this.NamespacePropertyChanged);
        }

        #endregion

        /// <summary>
        /// Only changes to IsIncluded mark the tab as changed. Every other property change is
        /// ignored.
        /// </summary>
        private void NamespacePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.disableChangesFlagForOneTimeOperation)
            {
                return;
            }

            if (string.Equals(e.PropertyName, "IsIncluded"))
            {
                this.HasChanges = true;
            }
        }

        /// <summary>
        /// Returns null when no main window is registered, so dialogs then open without an owner.
        /// </summary>
        private Window GetMainWindow()
        {
            if (!this.Container.IsRegistered<IMainWindow>())
            {
                return null;
            }

            return this.Container.Resolve<IMainWindow>()?.Self;
        }

        #region Overrides

        public override void SetContext(Script script, EventType eventType, EventDestinationType destinationType)
        {
            // Loading errors reported under this group for the previous script are cleared before
            // the new script is loaded.
            this.saamProvider.RemoveGroup("ScriptModuleLoadingError");

            this.disableChangesFlagForOneTimeOperation = true;
            base.SetContext(script, eventType, destinationType);

            // The event details reach the factory before UpdateAssemblies creates view models
            // through it.
            this.AssemblyViewModelFactory.SetEventDetails(eventType, destinationType);

            this.UpdateAssemblies();

            // Loading a script is not an edit, so any HasChanges set while the list was rebuilt is
            // cleared.
            this.HasChanges = false;

            this.disableChangesFlagForOneTimeOperation = false;
        }

        /// <summary>
        /// Resets the tab to its default state: only Default assemblies and default namespaces are
        /// kept, and every GAC tick is cleared.
        /// </summary>
        public override void ClearContent()
        {
            this.saamProvider.RemoveGroup("ScriptModuleLoadingError");

            this.Assemblies.RemoveAll(item => item.AssemblyType != AssemblyType.Default);
            this.UnhookSelectedNamespacesEvents();
            this.SelectedNamespaces.RemoveAll(item => !item.IsDefault);
            this.UpdateSelectedNamespaces();

            this.gacAssemblies?.ForEach(item => item.IsIncluded = false);

            this.HasChanges = false;
        }

        /// <summary>
        /// With no changes, returns true and leaves the script untouched. Otherwise it writes the
        /// current list and namespaces onto the script, sets no error text, and returns true.
        /// </summary>
        public override bool TrySaveConfiguration(out string errorMessage)
        {
            errorMessage = null;

            if (!this.HasChanges)
            {
                return true;
            }

            // Default entries are built in, and Protocol entries are found again in the local
            // folder on load, so neither type is stored on the script. An empty result is stored
            // as null rather than as an empty array.
            var array = this.Assemblies.Where(item => item.AssemblyType != AssemblyType.Default && item.AssemblyType != AssemblyType.Protocol).Select(item => new ScriptAssembly { Name = item.Path }).ToArray();
            this.Script.Assemblies = array.Length == 0 ? null : array;

            // Ticked non-default namespaces of all assemblies are written, together with the
            // unmatched script namespaces that are still ticked.
            var namespaces = this.Assemblies.SelectMany(item => item.Namespaces).Union(this.otherReferencedNamespaces).Where(item => item.IsIncluded && !item.IsDefault).Select(item => new ScriptNamespace { Name = item.Name }).ToArray();
            this.Script.Namespaces = namespaces.Length == 0 ? null : namespaces;

            return true;
        }

        /// <summary>
        /// Every file the script folder reports as a local assembly becomes a Protocol entry.
        /// </summary>
        private List<AssemblyViewModel> SearchForLocalAssemblies()
        {
            var files = this.scriptFolderData.GetLocalAssemblies();

            return this.AssemblyViewModelFactory.CreateAssemblyViewModels(files, AssemblyType.Protocol);
        }

        #endregion
    }
}
