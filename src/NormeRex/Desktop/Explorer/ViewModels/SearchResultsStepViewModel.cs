using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Explorer.Helpers;
using NormeRex.Desktop.Explorer.ViewModels;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Notifications;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace NormeRex.Desktop.Explorer.ViewModels
{
    /// <summary>
    /// Represents the layout for the search results wizard step for the SearchProtocolsView.
    /// </summary>
    public class SearchResultsStepViewModel : StepViewModelBase
    {
        #region Constructor

        /// <summary>
        /// Creates an instance of a SearchResultsStepViewModel.
        /// </summary>
        /// <param name="container">A reference to the application's IOC container.</param>
        public SearchResultsStepViewModel(IDependencyContainer container)
            :base(container)
        {
            // SelectionChangedCommand receives the grid's selected items as an untyped IList,
            // because a multi-select grid offers no bindable typed collection of its selection.
            _selectionChangedCommand = new RelayCommand<IList>(OnSelectionChanged);
            _downloadCommand = new RelayCommand(OnDownload);
            _mouseDoubleClickCommand = new RelayCommand<RemoteProtocolPreviewViewModel>(OnMouseDoubleClick);
            IsSearching = false;
            IsDownloadEnabled = true;

            // The step is registered under the fixed "Search Results" name declared in the
            // variables region.
            SetName(StepName); 
        }

        #endregion

        #region Properties

        #region Private Properties

        /// <summary>
        /// Gets reference to the ReadOnlySettings plugin from the IOC container.
        /// </summary>
        private IReadOnlySettings ReadOnlySettings
        {
            // The settings are resolved from the container on every read rather than cached, so
            // each access reflects the container's current registration.
            get { return Container.Resolve<IReadOnlySettings>(); }
        }

        #endregion

        /// <summary>
        /// Gets a list of Assay Results.
        /// </summary>
        public IEnumerable<RemoteProtocolPreviewViewModel> AssayResults
        {
            get { return _assayResults; }
        }

        private readonly ObservableCollection<RemoteProtocolPreviewViewModel> _assayResults = new ObservableCollection<RemoteProtocolPreviewViewModel>();

        /// <summary>
        /// Gets the currently selected assay result.
        /// </summary>
        public ObservableCollection<RemoteProtocolPreviewViewModel> SelectedAssayResults
        {
            get { return _selectedAssayResults; }
            set
            {
                _selectedAssayResults = value;
                RaisePropertyChanged(() => SelectedAssayResults);
                RaisePropertyChanged(() => IsSelectionMultiple);
            }
        }

        private ObservableCollection<RemoteProtocolPreviewViewModel> _selectedAssayResults = new ObservableCollection<RemoteProtocolPreviewViewModel>();

        /// <summary>
        /// Gets whether there are multiple selections currently in the DataGrid.
        /// </summary>
        public bool IsSelectionMultiple
        {
            // This reads the backing field, so it follows the collection that OnSelectionChanged
            // swaps in and is reported again each time a new collection is raised.
            get { return _selectedAssayResults.Count > 1; }
        }

        /// <summary>
        /// Gets / Sets the index of the selected search result in the list of AssayResults.
        /// </summary>
        public int SelectedResultIndex
        {
            // This returns -1 when SelectedResult is null or is no longer in the current result
            // list.
            get { return _assayResults.IndexOf(SelectedResult); }
            set
            {
                // Indexes outside 0 to Count-1 are ignored and leave the current selection in
                // place, so a grid reporting -1 for "no row" never throws.
                if (value > -1)
                {
                    if (value < _assayResults.Count)
                    {
                        SelectedResult = _assayResults[value];
                    }
                }
            }
        }

        /// <summary>
        /// Gets the currently selected search result.
        /// </summary>
        public RemoteProtocolPreviewViewModel SelectedResult
        {
            get { return _selectedResult; }
            private set
            {
                _selectedResult = value;
                IsResultSelected = value != null;
                RaisePropertyChanged("SelectedResult");
            }
        }

        /// <summary>
        /// Gets whether there currently is a selected search result.
        /// </summary>
        public bool IsResultSelected
        {
            get { return _isResultSelected; }
            private set
            {
                // Change notification is raised only when the value actually flips, so repeated
                // assignments of the same state stay silent.
                if (_isResultSelected != value)
                {
                    _isResultSelected = value;
                    RaisePropertyChanged("IsResultSelected");
                }
            }
        }

        /// <summary>
        /// Gets whether a search is currently executing.
        /// </summary>
        public bool IsSearching
        {
            get { return _isSearching; }
            private set
            {
                _isSearching = value;
                RaisePropertyChanged("IsSearching");
            }
        }

        /// <summary>
        /// Gets / Sets whether downloads are valid through the search result preview.
        /// </summary>
        public bool IsDownloadEnabled
        {
            get { return _isDownloadEnabled; }
            set
            {
                _isDownloadEnabled = value;
                RaisePropertyChanged("IsDownloadEnabled");
            }
        }

        #region Commands

        /// <summary>
        /// Gets the command object to perform when the selection changes.
        /// </summary>
        public RelayCommand<IList> SelectionChangedCommand { get { return _selectionChangedCommand; } }
        private readonly RelayCommand<IList> _selectionChangedCommand;

        /// <summary>
        /// Gets the command to perform when the user downloads one of the search results.
        /// </summary>
        public RelayCommand DownloadCommand { get { return _downloadCommand; } }
        private readonly RelayCommand _downloadCommand;

        /// <summary>
        /// Gets the command to perform when the user double clicks a row of the search results.
        /// </summary>
        public RelayCommand<RemoteProtocolPreviewViewModel> MouseDoubleClickCommand { get { return _mouseDoubleClickCommand; } }
        private readonly RelayCommand<RemoteProtocolPreviewViewModel> _mouseDoubleClickCommand;

        #endregion

        #endregion

        #region Action Methods

        /// <summary>
        /// Handles the double click row action.
        /// </summary>
        private async void OnMouseDoubleClick(RemoteProtocolPreviewViewModel remoteProtocolPreview)
        {
            if (remoteProtocolPreview != null)
            {
                if (remoteProtocolPreview.IsAssayExist)
                {
                    // A protocol already on disk is not downloaded again; the user is told to
                    // launch it from its preview instead.
                    PopupNotificationService.Show("Protocol already exists. Press Launch to continue.", "NormeRex", NotificationType.Error);
                }
                else
                {
                    await remoteProtocolPreview.ExecuteDownloadAndLaunch();
                }
            }
        }

        private void OnSelectionChanged(IList list)
        {
            // A fresh collection replaces the old one instead of clearing it. A batch download
            // that is still enumerating the previous selection therefore keeps its own snapshot
            // and is not broken by a collection-modified error.
            _selectedAssayResults = new ObservableCollection<RemoteProtocolPreviewViewModel>();

            if (list != null)
            {
                foreach (var item in list)
                {
                    // Items that are not RemoteProtocolPreviewViewModel are added as null entries,
                    // so Count still matches the grid's selection count.
                    _selectedAssayResults.Add(item as RemoteProtocolPreviewViewModel);
                }
            }

            RaisePropertyChanged(() => SelectedAssayResults);
            RaisePropertyChanged(() => IsSelectionMultiple);
        }
        
        /// <summary>
        /// Handles the save all action.
        /// </summary>
        private async void OnDownload()
        {
            // The download stops here when the security check refuses it, before the button is
            // disabled or any notice is shown.
            if (EnhancedSecurity.CanPerformOperation(Operations.DownloadProtocol, true, true))
            {
                // The download button is disabled for the whole batch so a second click cannot
                // start an overlapping download of the same selection.
                IsDownloadEnabled = false;

                // Create a status notification for the entire batch save
                var popup = PopupNotificationService.ShowPuppet(string.Format("Downloading {0} assay protocols from {1}.", _selectedAssayResults.Count, ReadOnlySettings.NormeRexServiceRoot), "Downloading Protocols", NotificationType.Information);
                // Counts the downloads that returned a non-empty value. For example, 5 selected
                // with 2 empty returns gives count 3, and the notice reports 3 downloaded and 2
                // failed.
                var count = 0;

                // Batch save
                foreach (var result in _selectedAssayResults)
                {
                    // Downloads run one after another, and each one is awaited before the next
                    // starts.
                    var success = await result.DownloadAssayAsync(true);

                    if (!string.IsNullOrEmpty(success))
                        ++count;
                }

                IsDownloadEnabled = true;

                // An empty selection gives 0 == 0 and reports a completed download of 0 protocols.
                if (count == _selectedAssayResults.Count)
                    popup.Complete(string.Format("{0} assay protocols have been saved to the Protocols Folder.", count), "Download Complete", null);
                else
                    popup.Complete(string.Format("{0} assay protocols were downloaded.\r\n{1} failed. See logs for more information.", count, _selectedAssayResults.Count - count), "Download Complete", NormeRex.PlugIns.Notifications.NotificationType.Error);
            }
        }

        #endregion

        #region Link Methods

        /// <summary>
        /// Executes the search.
        /// </summary>
        /// <returns>A task to await.</returns>
        public async Task<SearchResult> ExecuteSearchAsync()
        {
            // Results and the selection are reset before awaiting the service, so the view never
            // shows stale rows next to a running search.
            IsSearching = true;

            // Clear all results
            _assayResults.Clear();

            // Reset the selected result
            SelectedResult = null;

            // The search engine is resolved per call, and its result is returned to the caller
            // whether it succeeded or not.
            var results = await Container.Resolve<SearchEngine>().SearchProtocolsAsync();

            // Add in the new search results
            if (results.Result)
            {
                foreach (var item in results.Protocols)
                {
                    var viewModel = new RemoteProtocolPreviewViewModel(Container, item);
                    _assayResults.Add(viewModel);

                    // AssayResults is already observable, so this extra notification makes the
                    // binding re-read the whole list after every added item.
                    RaisePropertyChanged(() => AssayResults);
                }
            }

            // This is not reached if the search throws, so IsSearching would then stay true.
            IsSearching = false;

            return results;
        }

        #endregion

        public override object GetActualConfiguration()
        {
            // This step holds no configuration of its own to save or restore.
            return null;
        }


        public override void ApplyConfiguration(object configuration)
        {
        }

        #region Variables
        private bool _isResultSelected;
        private bool _isSearching;
        private bool _isDownloadEnabled;
        private RemoteProtocolPreviewViewModel _selectedResult;

        private const string StepName = "Search Results";
        #endregion
    }
}
