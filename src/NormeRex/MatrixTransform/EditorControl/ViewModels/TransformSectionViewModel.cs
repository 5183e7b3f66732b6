/*
 * Mirrors the hub's transforms as a list of TransformViewModel items, and lets the user pick a
 * transform class from a filtered, grouped list to append or insert. It removes the selected
 * transform only when nothing in the model depends on it. Hub events are subscribed in
 * InitializeUncommonSettings and keep the list, the item indexes, the relevance matrices and the
 * descriptions in step, while each item's input and output edits are sent back to the hub. The
 * selected index is shared state: it drives SelectedTransform, the configuration view model and
 * the insert position. Chart mode and ShowAllProperties switch between one transform's properties
 * and the full section.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Security;
using NormeRex.MatrixTransform.EditorControl.AnalysisExtensions;
using NormeRex.MatrixTransform.EditorControl.Helpers;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.PropertyGrid;
using NormeRex.PlugIns.TransformDescriptionHelper;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    /// <summary>
    /// Implements IHasConfiguration through a TransformConfigurationViewModel whose selected table
    /// index and display name follow SelectedTransformIndex.
    /// </summary>
    internal class TransformSectionViewModel : SectionViewModelBase, IHasConfiguration
    {
        /// <summary>
        /// Serves as the section title when all properties are shown, and as the property name
        /// raised after initialization, since its value matches the Transforms property.
        /// </summary>
        private const string TransformsSectionDefaultName = "Transforms";

        /// <summary>
        /// PropertiesContextActionText picks one of these two labels from the current
        /// ShowAllProperties value.
        /// </summary>
        private const string ShowAllActionName = "<< Show All Properties";
        private const string CollapseActionName = ">> Collapse";

        private readonly ILayoutContext _layoutContext;
        /// <summary>
        /// Not readonly because HubOnExternalContextChanged rebuilds it when sample names or types
        /// change, and every description is built from it.
        /// </summary>
        private DescriptionContext _descriptionContext;
        private readonly DescriptionBuilder _descriptionBuilder;

        private readonly ObservableCollection<TransformViewModel> _transforms;
        /// <summary>
        /// -1 means nothing is selected, and SelectedTransform returns null for any value outside
        /// 0..Count-1.
        /// </summary>
        private int _selectedTransformIndex;

        private bool _isRelevantTransformsVisible;

        /// <summary>
        /// The flat list and the grouped list are both cleared and refilled each time the picker
        /// opens.
        /// </summary>
        private readonly ObservableCollection<RelevantTransformViewModel> _relevantTransforms;
        private readonly ObservableCollection<RelevantTransformGroupsViewModel> _relevantTransformsGroups;
        /// <summary>
        /// Typed as object because the picker can hold other items, but only a
        /// RelevantTransformViewModel leads to a transform being created.
        /// </summary>
        private object _selectedRelevantTransform;

        private bool _isHelpFilePresent;
        private string _helpFilePath;
        private string _informationText;
        private List<Run> _warningMessage;

        /// <summary>
        /// -1 means no chart item is selected, and setting it to -1 leaves chart mode.
        /// </summary>
        private int _selectedTransformChartIndex;
        private bool _isChartMode;
        private bool _showAllProperties;

        /// <summary>
        /// Add places the new transform after the last one, and Insert places it at the selected
        /// index.
        /// </summary>
        private enum CreateTransformState
        {
            Add,
            Insert
        }

        /// <summary>
        /// Reset to Add whenever the picker closes, so the next open defaults to appending.
        /// </summary>
        private CreateTransformState _createTransformState { get; set; }

        private bool _isModeAlphabetical;
        private readonly TransformConfigurationViewModel _configurationViewModel;

        private bool _isReadOnly;

        /// <summary>
        /// Resolves the layout context and the description builder, seeds the description context
        /// from the hub's sample types and the current sample names, and wires the commands. Hub
        /// events are not subscribed until InitializeUncommonSettings runs.
        /// </summary>
        public TransformSectionViewModel(IDependencyContainer container)
            : base(container)
        {
            _layoutContext = container.Resolve<ILayoutContext>();

            _descriptionContext = new DescriptionContext(
                Hub.SampleTypesInfo,
                _layoutContext.SampleNames.ToList());

            _descriptionBuilder = container.Resolve<DescriptionBuilder>();

            _selectedTransformIndex = -1;
            _selectedTransformChartIndex = -1;
            _configurationViewModel = new TransformConfigurationViewModel(Container);

            _transforms = new ObservableCollection<TransformViewModel>();
            _relevantTransforms = new ObservableCollection<RelevantTransformViewModel>();
            _relevantTransformsGroups = new ObservableCollection<RelevantTransformGroupsViewModel>();

            UpgradeCommand = new RelayCommand(UpgradeLicenseCommandExecute);

            // Adding is disabled while the picker is already open, and all editing commands also
            // need the Pro license.
            AddTransformCommand = new RelayCommand(
                AddTransformExecute,
                () => !_isRelevantTransformsVisible && IsProLicenseAvailable);

            RemoveTransformCommand = new RelayCommand(
                RemoveTransformExecute,
                () => _selectedTransformIndex > -1 && IsProLicenseAvailable);

            // SelectedRelevantTransform raises CanExecuteChanged on this command whenever the
            // picked class changes.
            CreateTransformCommand = new RelayCommand(
                CreateTransformExecute,
                () => SelectedTransformIndex >= 0 && IsProLicenseAvailable);

            CancelCreatingCommand = new RelayCommand(CancelCreatingExecute);
            ChangeSortingModeCommand = new RelayCommand(ChangeSortingModeExecute);
            InsertTransformCommand = new RelayCommand(
                InsertTransform,
                () => SelectedTransformIndex >= 0 && IsProLicenseAvailable);

            ChangePropertiesContextCommand = new RelayCommand(ChangePropertiesContextExecute);
            UserNavigatedCommand = new RelayCommand<Uri>(UserNavigatedCommandExecute);
        }

        public bool IsUpgradeNotificationVisible => !IsProLicenseAvailable;

        public ICommand UpgradeCommand { get; set; }

        public IEnumerable<TransformViewModel> Transforms => _transforms;

        /// <summary>
        /// Any value is stored as given; out-of-range values simply make SelectedTransform null.
        /// The field is written before SelectedTransform is read, so the configuration receives the
        /// new item's name.
        /// </summary>
        public int SelectedTransformIndex
        {
            get { return _selectedTransformIndex; }
            set
            {
                _selectedTransformIndex = value;
                // The configuration shows the selected transform's settings, by its display name's bindings.
                _configurationViewModel.SelectedTransformDisplayName = SelectedTransform?.Name;
                _configurationViewModel.SelectedTableIndex = value;
                RaisePropertyChanged(() => SelectedTransformIndex);
                RaisePropertyChanged(() => SelectedTransform);
            }
        }

        public TransformViewModel SelectedTransform
        {
            get
            {
                if (_selectedTransformIndex <= -1 || _selectedTransformIndex >= _transforms.Count)
                {
                    return null;
                }

                return _transforms[_selectedTransformIndex];
            }
        }

        /// <summary>
        /// Opening the picker refills the relevant transforms for the position the new one would
        /// take. For example, with 3 transforms Add uses position 3, while Insert with index 1
        /// selected uses position 1. Closing it resets the state to Add. Listeners get both
        /// PropertyChanged and IsRelevantTransformsChanged.
        /// </summary>
        public bool IsRelevantTransformsVisible
        {
            get { return _isRelevantTransformsVisible; }
            set
            {
                _isRelevantTransformsVisible = value;
                if (!value)
                {
                    _createTransformState = CreateTransformState.Add;
                }
                else
                {
                    var transformPosition = _createTransformState == CreateTransformState.Insert
                                                ? SelectedTransformIndex
                                                : _transforms.Count;
                    UpdateRelevantTransforms(transformPosition);
                }

                RaisePropertyChanged(() => IsRelevantTransformsVisible);
                IsRelevantTransformsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public IEnumerable<RelevantTransformViewModel> RelevantTransforms => _relevantTransforms;
        public IEnumerable<RelevantTransformGroupsViewModel> RelevantTransformsGroups => _relevantTransformsGroups;

        /// <summary>
        /// Setting this refreshes the help path and information text, and re-evaluates whether
        /// CreateTransformCommand can execute.
        /// </summary>
        public object SelectedRelevantTransform
        {
            get { return _selectedRelevantTransform; }
            set
            {
                _selectedRelevantTransform = value;
                UpdateInformationText();
                RaisePropertyChanged(() => SelectedRelevantTransform);
                CreateTransformCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsHelpFilePresent
        {
            get { return _isHelpFilePresent; }
            set
            {
                _isHelpFilePresent = value;
                RaisePropertyChanged(() => IsHelpFilePresent);
            }
        }

        public string HelpFilePath
        {
            get { return _helpFilePath; }
            set
            {
                _helpFilePath = value;
                RaisePropertyChanged(() => HelpFilePath);
            }
        }

        public string InformationText
        {
            get { return _informationText; }
            set
            {
                _informationText = value;
                RaisePropertyChanged(() => InformationText);
            }
        }

        /// <summary>
        /// Stores its own list copy of the runs, and null clears the message.
        /// WarningMessageVisibilityChanged fires with null arguments on every set.
        /// </summary>
        public IEnumerable<Run> WarningMessage
        {
            get { return _warningMessage; }
            set
            {
                _warningMessage = value != null ? new List<Run>(value) : null;
                RaisePropertyChanged(() => WarningMessage);
                WarningMessageVisibilityChanged?.Invoke(this, null);
            }
        }

        public event EventHandler WarningMessageVisibilityChanged;

        /// <summary>
        /// A chart selection of 0 or more selects the same list index and collapses the view to
        /// that transform's properties. -1 leaves chart mode, which in turn shows all properties
        /// again.
        /// </summary>
        public int SelectedTransformChartIndex
        {
            get { return _selectedTransformChartIndex; }
            set
            {
                _selectedTransformChartIndex = value;
                if (_selectedTransformChartIndex > -1)
                {
                    SelectedTransformIndex = _selectedTransformChartIndex;
                    ShowAllProperties = false;
                }
                else
                {
                    IsChartMode = false;
                }
            }
        }

        /// <summary>
        /// The equality guard stops repeated sets from re-raising. Leaving chart mode restores the
        /// full property view, while entering it leaves ShowAllProperties as it is.
        /// </summary>
        public bool IsChartMode
        {
            get { return _isChartMode; }
            set
            {
                if (_isChartMode == value)
                {
                    return;
                }

                _isChartMode = value;
                if (!_isChartMode)
                {
                    ShowAllProperties = true;
                }

                RaisePropertyChanged(() => IsChartMode);
            }
        }

        /// <summary>
        /// Also re-raises the action label and the section title, because both are computed from
        /// this flag.
        /// </summary>
        public bool ShowAllProperties
        {
            get { return _showAllProperties; }
            set
            {
                _showAllProperties = value;

                RaisePropertyChanged(() => ShowAllProperties);
                ShowAllPropertiesChanged?.Invoke(this, null);

                RaisePropertyChanged(() => PropertiesContextActionText);
                RaisePropertyChanged(() => TransformsSectionName);
            }
        }

        public bool IsModeAlphabetical => _isModeAlphabetical;

        public bool IsModeCategorized => !_isModeAlphabetical;

        public string PropertiesContextActionText
        {
            get
            {
                return _showAllProperties
                    ? CollapseActionName
                    : ShowAllActionName;
            }
        }

        /// <summary>
        /// When collapsed, the title names the selected transform, for example "Transform: Smooth".
        /// With nothing selected it ends right after the colon.
        /// </summary>
        public string TransformsSectionName
        {
            get
            {
                if (!_showAllProperties)
                {
                    return $"Transform: {SelectedTransform?.Name}";
                }

                return TransformsSectionDefaultName;
            }
        }

        public ConfigurationViewModelBase Configuration => _configurationViewModel;

        /// <summary>
        /// Both values are read from the security layer on each access. CanEditTransforms is read
        /// when each item is built to decide whether it starts read-only.
        /// </summary>
        public bool CanAddRemoveTransforms => EnhancedSecurity.CanPerformOperation(Operations.AddRemoveTransforms, false, false);
        public bool CanEditTransforms => EnhancedSecurity.CanPerformOperation(Operations.EditTransforms, false, false);

        /// <summary>
        /// The setter is private, so only SetIsReadOnly changes the value, and the guard skips
        /// notification when it is unchanged.
        /// </summary>
        public bool IsReadOnly
        {
            get => _isReadOnly;
            private set
            {
                if (_isReadOnly == value)
                {
                    return;
                }

                _isReadOnly = value;
                RaisePropertyChanged(() => IsReadOnly);
            }
        }

        public SupportedMeasurements SupportedMeasurements => Hub.SupportedMeasurements;

        #region Commands

        public RelayCommand AddTransformCommand { get; }
        public RelayCommand RemoveTransformCommand { get; }
        public RelayCommand CreateTransformCommand { get; }
        public RelayCommand CancelCreatingCommand { get; }
        public RelayCommand ChangePropertiesContextCommand { get; }
        public RelayCommand ChangeSortingModeCommand { get; }
        public RelayCommand InsertTransformCommand { get; }
        public RelayCommand<Uri> UserNavigatedCommand { get; }

        /// <summary>
        /// Sets the state before opening the picker, because the IsRelevantTransformsVisible setter
        /// reads it to choose the position.
        /// </summary>
        private void AddTransformExecute()
        {
            _createTransformState = CreateTransformState.Add;
            IsRelevantTransformsVisible = true;
        }

        /// <summary>
        /// Proceeds only when CanRemove finds no dependent item, and writes the audit entry before
        /// the hub call. The list itself is updated later, in HubOnTransformRemoved.
        /// </summary>
        private void RemoveTransformExecute()
        {
            if (CanRemove())
            {
                EnhancedSecurity.AddAuditTrailEntryOperation(Operations.AddRemoveTransforms);
                Hub.RemoveTransform(_selectedTransformIndex);
            }
        }

        /// <summary>
        /// Computes the position the same way the picker did, and writes the audit entry before the
        /// selection check. It returns without adding unless a RelevantTransformViewModel is
        /// picked. The hub's TransformAdded event then rebuilds the list and selects the new item.
        /// </summary>
        public void CreateTransformExecute()
        {
            var transformPosition = _createTransformState == CreateTransformState.Insert
                                        ? SelectedTransformIndex
                                        : Transforms.Count();

            // log adding of a transform.
            EnhancedSecurity.AddAuditTrailEntryOperation(Operations.AddRemoveTransforms);

            if (SelectedRelevantTransform == null || !(SelectedRelevantTransform is RelevantTransformViewModel))
            {
                return;
            }

            var selectedRelevantTransform = (RelevantTransformViewModel)SelectedRelevantTransform;
            Hub.AddTransform(selectedRelevantTransform.ClassName, transformPosition);

            // Closing the picker also resets the create state to Add.
            IsRelevantTransformsVisible = false;
        }

        /// <summary>
        /// Opens the picker in Insert mode, so the relevant transforms are computed for the
        /// selected index.
        /// </summary>
        private void InsertTransform()
        {
            _createTransformState = CreateTransformState.Insert;
            IsRelevantTransformsVisible = true;
        }

        /// <summary>
        /// Clearing the pick first resets the information text to "Select transform…" before the
        /// picker closes.
        /// </summary>
        private void CancelCreatingExecute()
        {
            SelectedRelevantTransform = null;
            IsRelevantTransformsVisible = false;
        }

        /// <summary>
        /// Flips the sort mode, saves the categorized choice to local settings and clears the
        /// current pick.
        /// </summary>
        private void ChangeSortingModeExecute()
        {
            _isModeAlphabetical = !_isModeAlphabetical;
            LocalSettingsProvider.ShowPropertiesCategorized = IsModeCategorized;
            RaisePropertyChanged(() => IsModeAlphabetical);
            RaisePropertyChanged(() => IsModeCategorized);

            SelectedRelevantTransform = null;
        }

        private void ChangePropertiesContextExecute()
        {
            ShowAllProperties = !_showAllProperties;
        }

        /// <summary>
        /// For a file link, the help folder prefix and any leading backslashes are removed, leaving
        /// a relative topic for the hub. For example, a path under
        /// TransformHelpHelper.HelpFolderLocation ending in \Topics\A.htm becomes Topics\A.htm.
        /// Other absolute URIs are started through Process.Start.
        /// </summary>
        private void UserNavigatedCommandExecute(Uri uri)
        {
            if (uri.IsFile)
            {
                var helpTopic = uri.LocalPath.Replace(TransformHelpHelper.HelpFolderLocation, "").TrimStart('\\');
                Hub.RequestOpenHelpTopic(helpTopic);
            }
            else
            {
                if (uri.IsAbsoluteUri)
                {
                    Process.Start(uri.OriginalString);
                }
            }
        }
        private void UpgradeLicenseCommandExecute()
        {
            Container.Resolve<ILicenseValidator>().DisplayUpdateLicensePage();
        }

        #endregion Commands

        #region IViewModel

        /// <summary>
        /// Unsubscribes first, so calling this again never adds a second set of handlers. When the
        /// XML is invalid, the section is hidden and stays unsubscribed. Otherwise it rebuilds the
        /// list, resets the view state, reads the sort preference and then subscribes.
        /// </summary>
        public override void InitializeUncommonSettings()
        {
            UnregisterEvents();

            IsHidden = !Hub.IsXmlValid;
            if (IsHidden)
            {
                return;
            }

            UpdateTransformsFromDataHub();
            // The constant's value equals the Transforms property name, so bindings to the list
            // are refreshed.
            RaisePropertyChanged(TransformsSectionDefaultName);

            UpdateInformationText();
            IsChartMode = false;
            ShowAllProperties = true;
            // Assigned to the field directly, so no change notification is raised for the two
            // sort-mode properties here.
            _isModeAlphabetical = !LocalSettingsProvider.ShowPropertiesCategorized;

            RegisterEvents();
        }

        /// <summary>
        /// Must list the same handlers as UnregisterEvents, so that each subscription can be
        /// removed again.
        /// </summary>
        private void RegisterEvents()
        {
            Hub.TransformAdded += HubOnTransformAdded;
            Hub.TransformRemoved += HubOnTransformRemoved;
            Hub.TransformUpdated += HubOnTransformUpdated;
            Hub.ConfigXmlReloaded += HubOnConfigXmlReloaded;
            Hub.ExternalContextChanged += HubOnExternalContextChanged;
            Hub.MatrixCollectionUpdated += HubOnMatrixCollectionUpdated;
        }

        private void UnregisterEvents()
        {
            Hub.TransformAdded -= HubOnTransformAdded;
            Hub.TransformRemoved -= HubOnTransformRemoved;
            Hub.TransformUpdated -= HubOnTransformUpdated;
            Hub.ConfigXmlReloaded -= HubOnConfigXmlReloaded;
            Hub.ExternalContextChanged -= HubOnExternalContextChanged;
            Hub.MatrixCollectionUpdated -= HubOnMatrixCollectionUpdated;
        }

        /// <summary>
        /// Clears the selection before switching, then passes the flag on to the configuration view
        /// model.
        /// </summary>
        public override void SetIsReadOnly(bool isReadOnly)
        {
            SelectedTransformIndex = -1;
            IsReadOnly = isReadOnly;
            _configurationViewModel.SetIsReadOnly(isReadOnly);
        }

        protected override void DisposeExecute()
        {
            UnregisterEvents();
        }
        #endregion IViewModel

        #region Event Handlers

        /// <summary>
        /// Rebuilds the whole list, because the items after the insertion point shift their
        /// indexes, then selects the new item at e.ZIndex.
        /// </summary>
        private void HubOnTransformAdded(object sender, ItemAddedEventArgs<Data.Xml.Transform> e)
        {
            UpdateTransformsFromDataHub();
            SelectedTransformIndex = e.ZIndex;
        }

        /// <summary>
        /// Clears the selection first, so SelectedTransform never points at the removed item. It
        /// then unhooks and disposes that item and renumbers from the removed position. For
        /// example, removing index 1 of 4 renumbers the old items 2 and 3 as 1 and 2.
        /// </summary>
        private void HubOnTransformRemoved(object sender, ItemRemovedEventArgs e)
        {
            SelectedTransformIndex = -1;
            var transformSummary = _transforms[e.ZIndex];
            DisposeTransformSummary(transformSummary);
            _transforms.RemoveAt(e.ZIndex);

            UpdateTransformsOrder(e.ZIndex);
        }

        /// <summary>
        /// Relevant matrices are requested from the hub by position, so each renumbered item also
        /// gets the matrix list for its new index.
        /// </summary>
        private void UpdateTransformsOrder(int startIndex = 0)
        {
            for (var index = startIndex; index < _transforms.Count; ++index)
            {
                _transforms[index].Index = index;
                var list = Hub.GetRelevantMatrices(index).ToList();
                _transforms[index].UpdateRelevanceMatrices(list);
            }
        }

        /// <summary>
        /// Only the description is refreshed; the item's other state is left as it is.
        /// </summary>
        private void HubOnTransformUpdated(object sender, ItemValueChangedEventArgs<Data.Xml.Transform> e)
        {
            _transforms[e.ZIndex].Description = GetTransformDescription(e.NewValue);
        }

        /// <summary>
        /// The rebuild runs on the UI thread because the list is a bound ObservableCollection. The
        /// previous selection and property view are restored only if that index still exists after
        /// the rebuild.
        /// </summary>
        private void HubOnConfigXmlReloaded(object sender, EventArgs e)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                var currentSelected = _selectedTransformIndex;
                var showAllProperties = _showAllProperties;
                UpdateTransformsFromDataHub();

                if (currentSelected > -1 && currentSelected < _transforms.Count)
                {
                    SelectedTransformIndex = currentSelected;
                    ShowAllProperties = showAllProperties;
                }
            });
        }

        /// <summary>
        /// A change in the matrix collection can change any item's relevant matrices, so
        /// renumbering starts from 0.
        /// </summary>
        private void HubOnMatrixCollectionUpdated(object sender, EventArgs e)
        {
            UpdateTransformsOrder(0);
        }

        private void OnTransformSummaryInputChanged(object sender, TransformMatrixViewModelChangedEventArgs e)
        {
            var transformIndex = ((TransformViewModel)sender).Index - 1;
            Hub.UpdateTransformInput(e.InputId, transformIndex, e.InputIndex);
        }

        /// <summary>
        /// An empty output name shows an error and leaves the hub unchanged, while a valid name
        /// clears any warning before updating the hub.
        /// </summary>
        private void OnTransformSummaryOutputChanged(object sender, TransformMatrixViewModelChangedEventArgs e)
        {
            var transformIndex = ((TransformViewModel)sender).Index - 1;

            if (string.IsNullOrEmpty(e.OutputName))
            {
                WarningMessage = NotificationMessageTextFormatter.GenerateErrorOutputMatrixNameEmpty();
                return;
            }

            WarningMessage = null;
            Hub.UpdateTransformOutput(e.OutputName, transformIndex, e.OutputIndex);
        }

        /// <summary>
        /// Only sample name or sample type changes affect descriptions, so other context changes
        /// are ignored.
        /// </summary>
        private void HubOnExternalContextChanged(object sender, ExternalContextChangedEventArgs e)
        {
            if (!e.SampleNamesUpdated && !e.SampleTypesUpdated)
            {
                return;
            }

            _descriptionContext = CreateDescriptionContext();
            UpdateAllTransformsDescription();
        }

        #endregion Event Handlers

        #region Work Methods

        /// <summary>
        /// The context gets its own copy of the sample types dictionary, together with a list
        /// snapshot of the current sample names.
        /// </summary>
        private DescriptionContext CreateDescriptionContext()
        {
            return new DescriptionContext(
                new Dictionary<int,string>(Hub.SampleTypesInfo),
                _layoutContext.SampleNames.ToList());
        }

        /// <summary>
        /// Pairs the hub's transforms with the items by position, which relies on _transforms
        /// having been built from Hub.Transforms in the same order.
        /// </summary>
        private void UpdateAllTransformsDescription()
        {
            if (Hub.Transforms == null)
            {
                return;
            }

            var descriptions = Hub.Transforms.Select(GetTransformDescription).ToList();
            for (var index = 0; index < _transforms.Count; ++index)
            {
                _transforms[index].Description = descriptions[index];
            }
        }

        /// <summary>
        /// Unhooks and disposes every old item before clearing. If the hub has no transforms, the
        /// list stays empty.
        /// </summary>
        private void UpdateTransformsFromDataHub()
        {
            foreach (var transformSummary in _transforms)
            {
                DisposeTransformSummary(transformSummary);
            }

            _transforms.Clear();

            if (Hub.Transforms == null)
            {
                return;
            }

            // The indexed Select overload passes each transform's zero-based position as
            // transformIndex.
            var transforms = Hub.Transforms.Select(BuildTransformViewModel);
            _transforms.AddRange(transforms);
        }

        /// <summary>
        /// The flat list is sorted by name. In the grouped list, a transform is added once under
        /// each of its groups, so it can appear in several. Groups are sorted by key and their
        /// members by name. For example, a class in groups B and A appears under both A and B, with
        /// A shown first.
        /// </summary>
        private void UpdateRelevantTransforms(int transformPosition)
        {
            _relevantTransforms.Clear();
            _relevantTransformsGroups.Clear();

            var transforms = Hub.GetRelevantTransforms(transformPosition).ToArray();
            _relevantTransforms.AddRange(transforms.Select(transform => new RelevantTransformViewModel(transform.ClassName)).OrderBy(x => x.Name));

            var dictionary = new Dictionary<string, List<RelevantTransformViewModel>>();
            foreach (var transform in transforms)
            {
                if (transform.Groups != null)
                {
                    if (transform.Groups.Length >= 0)
                    {
                        foreach (var group in transform.GroupList)
                        {
                            if (dictionary.ContainsKey(group))
                            {
                                dictionary[group].Add(new RelevantTransformViewModel(transform.ClassName));
                            }
                            else
                            {
                                dictionary.Add(group, (new List<RelevantTransformViewModel>() { new RelevantTransformViewModel(transform.ClassName) }));
                            }
                        }
                    }
                }
            }

            dictionary.OrderBy(x => x.Key).ToList().ForEach(item =>
            {
                _relevantTransformsGroups.Add(new RelevantTransformGroupsViewModel(item.Value.OrderBy(x => x.Name).ToList(), item.Key));
            });
        }

        /// <summary>
        /// Subscribes the view model's input and output change events. DisposeTransformSummary is
        /// the matching place where they are removed.
        /// </summary>
        private TransformViewModel BuildTransformViewModel(Data.Xml.Transform transform, int transformIndex)
        {
            var relevanceMatrices = Hub.GetRelevantMatrices(transformIndex);
            var description = GetTransformDescription(transform);
            var transformViewModel =
                new TransformViewModel(
                    Container,
                    transform,
                    relevanceMatrices,
                    transformIndex,
                    description,
                    !CanEditTransforms);

            transformViewModel.TransformSummaryInputChanged += OnTransformSummaryInputChanged;
            transformViewModel.TransformSummaryOutputChanged += OnTransformSummaryOutputChanged;
            return transformViewModel;
        }

        private string GetTransformDescription(Data.Xml.Transform transform)
        {
            return _descriptionBuilder.GetDescription(_descriptionContext, transform);
        }

        /// <summary>
        /// Unhooks the handlers before Dispose, so a disposed item no longer calls back into this
        /// section.
        /// </summary>
        private void DisposeTransformSummary(TransformViewModel transformSummary)
        {
            transformSummary.TransformSummaryInputChanged -= OnTransformSummaryInputChanged;
            transformSummary.TransformSummaryOutputChanged -= OnTransformSummaryOutputChanged;
            transformSummary.Dispose();
        }

        /// <summary>
        /// When a help file exists, its path is published and the flag is set; otherwise the flag
        /// is cleared. In both cases the text ends up as "&lt;name&gt; information…", or as "Select
        /// transform…" when nothing is picked.
        /// </summary>
        private void UpdateInformationText()
        {
            var transform = _selectedRelevantTransform as RelevantTransformViewModel;
            if (transform != null)
            {
                var helpPath = TransformHelpHelper.GetHelpPath(transform.Name);

                if (!string.IsNullOrEmpty(helpPath))
                {
                    HelpFilePath = helpPath;
                    IsHelpFilePresent = true;
                }
                else
                {
                    IsHelpFilePresent = false;
                    InformationText = $"{transform.Name} information…";
                }
            }
            else
            {
                IsHelpFilePresent = false;
                InformationText = "Select transform…";
            }

            InformationText = transform != null
                ? $"{transform.Name} information…"
                : "Select transform…";
        }

        /// <summary>
        /// Chart mode is on only when the list and the chart point at the same non-negative index.
        /// Entering chart mode closes an open picker and clears its selection.
        /// </summary>
        private void UpdateTransformsPropertiesContext()
        {
            IsChartMode = _selectedTransformIndex == _selectedTransformChartIndex && _selectedTransformChartIndex > -1;

            if (!_isChartMode)
            {
                return;
            }

            if (_isRelevantTransformsVisible)
            {
                CancelCreatingExecute();
            }
        }

        #endregion Work Methods

        #region Methods

        /// <summary>
        /// Asks the model for an item that depends on the selected transform, and allows removal
        /// when there is none. Otherwise it tests the item's type in order and sets a warning that
        /// names the dependent item and, if found, the first selected output matrix it uses. A
        /// dependent item of any other type still allows removal.
        /// </summary>
        bool CanRemove()
        {
            var model = Hub.Model;
            var itemInUse = model.GetTransformDependentItem(_selectedTransformIndex);

            if (itemInUse == null)
            {
                return true;
            }

            var transform = itemInUse as Data.Xml.Transform;
            if (transform != null)
            {
                // The dependent transform's display name is looked up by its class name.
                var transformName = TransformsInformation.DictionaryInfo[transform.ClassName].DisplayName;
                WarningMessage = NotificationMessageTextFormatter.GenerateWarningTransformMatrixUsedOnTransformRemove(SelectedTransform.Name, transformName);
                return false;
            }

            var evaluation = itemInUse as EvaluationTable;
            if (evaluation != null)
            {
                // matrixName is null when none of the selected transform's outputs match.
                var matrixName = SelectedTransform.TransformOutputs.FirstOrDefault(output => evaluation.Evaluation.Any(e => e.MatrixId == output.Id))?.Name;
                WarningMessage = NotificationMessageTextFormatter.GenerateWarningTransformUsedByEvaluation(SelectedTransform.Name, evaluation.Id, matrixName);
                return false;
            }

            var validation = itemInUse as ValidationTable;
            if (validation != null)
            {
                var matrixName = SelectedTransform.TransformOutputs.FirstOrDefault(output => validation.Condition.Any(e => e.MatrixId == output.Id))?.Name;
                WarningMessage = NotificationMessageTextFormatter.GenerateWarningTransformUsedByValidation(SelectedTransform.Name, validation.Id, matrixName);
                return false;
            }

            var advice = itemInUse as AdviceTable;
            if (advice != null)
            {
                var matrixName = SelectedTransform.TransformOutputs.FirstOrDefault(o => advice.Condition.Any(e => e.MatrixId == o.Id))?.Name;
                WarningMessage = NotificationMessageTextFormatter.GenerateWarningTransformUsedByAdvice(SelectedTransform.Name, advice.Id, matrixName);
                return false;
            }

            var matrixViewReport = itemInUse as MatrixViewReport;
            if (matrixViewReport != null)
            {
                var matrixName = SelectedTransform.TransformOutputs.FirstOrDefault(output => matrixViewReport.MatrixId == output.Id)?.Name;
                WarningMessage = NotificationMessageTextFormatter.GenerateWarningTransformUsedByMatrixView(SelectedTransform.Name, matrixViewReport.Id, matrixName);
                return false;
            }

            var histogram = itemInUse as HistogramReport;
            if (histogram != null)
            {
                var matrixName = SelectedTransform.TransformOutputs.FirstOrDefault(output => histogram.MatrixId == output.Id)?.Name;
                WarningMessage = NotificationMessageTextFormatter.GenerateWarningTransformUsedByHistogram(SelectedTransform.Name, histogram.Id, matrixName);
                return false;
            }

            var scatterPlot = itemInUse as ScatterPlotXYReport;
            if (scatterPlot != null)
            {
                // An output counts as used if it is on either axis of the scatter plot.
                var matrixName = SelectedTransform.TransformOutputs.FirstOrDefault(output => scatterPlot.XMatrixId == output.Id || scatterPlot.YMatrixId == output.Id)?.Name;
                WarningMessage = NotificationMessageTextFormatter.GenerateWarningTransformUsedByScatterPlotXY(SelectedTransform.Name, scatterPlot.Id, matrixName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Restores each output of the selected transform whose name is empty.
        /// </summary>
        private void RestoreLastCorrectName()
        {
            if (SelectedTransform == null)
            {
                return;
            }

            foreach (var output in SelectedTransform.TransformOutputs)
            {
                if (string.IsNullOrEmpty(output.Name))
                {
                    output.RestoreName();
                }
            }
        }

        public event EventHandler ShowAllPropertiesChanged;
        public event EventHandler IsRelevantTransformsChanged;

        #endregion Methods
    }
}
