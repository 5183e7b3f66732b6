/*
 * Edits per-event script files for a selected event type and destination ("This Assay" or "All
 * Assays"), each stored as "<EventTypeName>.script.xml" in the local or global script folder.
 * Changing either selector goes through ChangeEventSelector, which asks about unsaved edits,
 * reloads the file into the shared _script and hands it to the code, assemblies and XML tabs.
 * Edits in any tab raise StateChanged, which marks the view model as edited and enables the apply
 * command. Applying saves the changed tabs, validates the code with CodeValidator and serializes
 * _script back to the file. The add/remove command creates an empty script file or deletes the
 * existing one, then reloads state the same way.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Converters;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Threading;
using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.Roslyn;
using NormeRex.Data.Xml.Script;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Saam;
using NormeRex.Scripting.Validation;
using Script = NormeRex.Data.Xml.Script.Script;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;

namespace NormeRex.Scripting.Ui.ViewModels;

public partial class EventScriptingViewModel : ViewModelBase
{
    /// <summary>
    /// The display names of the two destination items also identify them:
    /// SelectedEventDestinationType, SelectedEventPath and the create path compare against these
    /// strings.
    /// </summary>
    private const string LocalEventTarget = "This Assay";

    private const string GlobalEventTarget = "All Assays";

    internal const string EditorTitle = "Event Script Editor";

    private readonly EventTypeViewModel _localEventTargetTypeViewModel;

    private readonly EventTypeViewModel _globalEventTargetTypeViewModel;

    /// <summary>
    /// Sentinel for the private Container property; must be assigned before the constructor calls
    /// Container.Resolve.
    /// </summary>
    private readonly IDependencyContainer _container;

    private readonly CodeValidator _validator;
    private readonly IScriptFolderData _scriptFolderData;
    private readonly IProtocolOperationsPermissions _permissions;
    private EventTypeViewModel _selectedEventType;
    private EventTypeViewModel _selectedEventDestination;
    private bool _hasErrors;
    private string _errorText;
    /// <summary>
    /// Evaluated once at construction, while _permissions.CanModifyScripts is read live, so
    /// IsReadOnly mixes a fixed security check with changeable protocol permissions.
    /// </summary>
    private readonly bool _operationPermission;
    /// <summary>
    /// False after the currently selected file failed to deserialize; drives CanProcessEvent,
    /// EventValid and the "Recreate Event" button text.
    /// </summary>
    private bool _isValid;
    private int _selectedTabIndex;
    private CodeTabViewModel _codeTabViewModel;
    private AssembliesTabViewModel _assembliesTabViewModel;
    private XmlTabViewModel _xmlTabViewModel;
    /// <summary>
    /// Index 0 is the code tab, which OnAddOrRemoveEventCommand switches to after deleting an
    /// event.
    /// </summary>
    private readonly AssemblyItemViewModel[] _tabs;
    /// <summary>
    /// Current deserialized script shared by reference with every tab through SetContext; reloaded
    /// by SetEventTypesStates.
    /// </summary>
    private Script _script;
    private NotificationPanelType _validationNotificationType;
    private bool _isValidationNotificationMessageVisible;
    private bool _isEdited;
    private bool _isSuccessfullyApplied;

    public EventScriptingViewModel(IDependencyContainer container)
    {
        _localEventTargetTypeViewModel = new EventTypeViewModel(LocalEventTarget);
        _globalEventTargetTypeViewModel = new EventTypeViewModel(GlobalEventTarget);

        _container = container ?? throw new ArgumentNullException(nameof(container));

        _scriptFolderData = container.Resolve<IScriptFolderData>();
        _validator = new CodeValidator(container);
        _permissions = container.Resolve<IProtocolOperationsPermissions>();
        // Container returns _container, so this line depends on the assignment above.
        _operationPermission = Container.Resolve<ISecurityManagerClient>().CanPerformOperation(Operations.CreateEditScripts);

        _assembliesTabViewModel = new AssembliesTabViewModel(container);
        _codeTabViewModel = new CodeTabViewModel(container);
        _xmlTabViewModel = new XmlTabViewModel(container);
        _tabs =
        [
            _codeTabViewModel,
            _assembliesTabViewModel,
            _xmlTabViewModel
        ];
        foreach (var tab in _tabs)
        {
            // IsReadOnly reads _permissions and _operationPermission, so the tabs get the right
            // state only because both were set earlier.
            tab.SetReadOnlyState(IsReadOnly);
            tab.StateChanged += OnStateChanged;
        }

        AddOrRemoveEventCommand = new RelayCommand(OnAddOrRemoveEventCommand);
        ApplyEventCommand = new RelayCommand(OnApplyEvent, OnCanApplyEvent);
        _permissions.PermissionsChanged += OwnOnPermissionsChanged;

        PopulateTypes();
    }

    /// <summary>
    /// Sets only the two destination view models; the container, permissions, tabs, validator and
    /// commands stay null.
    /// </summary>
    internal EventScriptingViewModel()
    {
        _localEventTargetTypeViewModel = new EventTypeViewModel(LocalEventTarget);
        _globalEventTargetTypeViewModel = new EventTypeViewModel(GlobalEventTarget);
    }

    public event EventHandler<EventEditedEventArgs> EventEdited;

    public event EventHandler<EventType> EventSelectionChanged;

    private IDependencyContainer Container => _container;
    private IMessageBoxManager MessageBoxManager => Container.Resolve<IMessageBoxManager>();

    /// <summary>
    /// Any destination whose name is not the global one, including null names, maps to Local;
    /// throws if no destination is selected.
    /// </summary>
    internal EventDestinationType SelectedEventDestinationType =>
        string.Equals(SelectedEventDestination.Name, GlobalEventTarget) ? EventDestinationType.Global : EventDestinationType.Local;

    #region Public properties

    public ICommand AddOrRemoveEventCommand { get; }
    public RelayCommand ApplyEventCommand { get; }

    public CodeTabViewModel CodeTabViewModel
    {
        get => _codeTabViewModel;
        set
        {
            _codeTabViewModel = value;
            RaisePropertyChanged(nameof(CodeTabViewModel));
        }
    }

    public AssembliesTabViewModel AssembliesTabViewModel
    {
        get => _assembliesTabViewModel;
        set
        {
            _assembliesTabViewModel = value;
            RaisePropertyChanged(nameof(AssembliesTabViewModel));
        }
    }

    public XmlTabViewModel XmlTabViewModel
    {
        get => _xmlTabViewModel;
        set
        {
            _xmlTabViewModel = value;
            RaisePropertyChanged(nameof(XmlTabViewModel));
        }
    }

    public bool IsEdited
    {
        get => _isEdited;
        set
        {
            // A read-only editor can never become edited, but can always be reset to false.
            if (IsReadOnly && value) return;
            if (_isEdited == value) return;
            _isEdited = value;
            RaisePropertyChanged(nameof(IsEdited));
            // OnCanApplyEvent returns IsEdited, so the apply button is re-queried whenever the
            // flag flips; marshalled to the UI thread because tab events may arrive elsewhere.
            DispatcherHelper.CheckBeginInvokeOnUI(ApplyEventCommand.RaiseCanExecuteChanged);
        }
    }

    public NotificationPanelType MessageType => CanProcessEvent ? NotificationPanelType.Information : NotificationPanelType.Error;

    public string MessageText => GetMessageText();

    /// <summary>
    /// True when there is no event file or the file parsed; false only for an existing file that
    /// failed to deserialize.
    /// </summary>
    public bool CanProcessEvent => !EventExists || _isValid;

    public NotificationPanelType ValidationNotificationType
    {
        get => _validationNotificationType;
        set
        {
            _validationNotificationType = value;
            RaisePropertyChanged(nameof(ValidationNotificationType));
        }
    }

    public bool IsValidationNotificationMessageVisible
    {
        get => _isValidationNotificationMessageVisible;
        set
        {
            _isValidationNotificationMessageVisible = value;
            RaisePropertyChanged(nameof(IsValidationNotificationMessageVisible));
        }
    }

    public bool IsSuccessfullyApplied
    {
        get => _isSuccessfullyApplied;
        set
        {
            _isSuccessfullyApplied = value;
            RaisePropertyChanged(nameof(IsSuccessfullyApplied));
        }
    }

    public EventTypeViewModel SelectedEventDestination
    {
        get => _selectedEventDestination;
        set => ChangeEventSelector(value);
    }

    public bool EventValid => EventExists && _isValid;

    /// <summary>
    /// The file path and file name of the selected event script file.
    /// </summary>
    public string SelectedEventPath
    {
        // Returns null when no type is selected or no matching file exists, e.g. type
        // "BeforeFirstItemLoaded" with the global destination looks for
        // "beforefirstitemloaded.script.xml" in GlobalScriptFilePaths ignoring case.
        get => _selectedEventType == null
            ? null
            : (string.Equals(SelectedEventDestination.Name, GlobalEventTarget)
                ? _scriptFolderData.GlobalScriptFilePaths
                : _scriptFolderData.ScriptFilePaths).FirstOrDefault(filePath => string.Equals(Path.GetFileName(filePath), $"{_selectedEventType.Name}.script.xml",
                StringComparison.OrdinalIgnoreCase));
    }

    public EventTypeViewModel SelectedEventType
    {
        get => _selectedEventType;
        set => ChangeEventSelector(value, true);
    }

    public bool HasErrors
    {
        get => _hasErrors;
        set
        {
            _hasErrors = value;
            RaisePropertyChanged(nameof(HasErrors));
        }
    }

    public string ErrorText
    {
        get => _errorText;
        set
        {
            _errorText = value;
            RaisePropertyChanged(nameof(ErrorText));
        }
    }

    public string EventEditorTitle => IsEdited ? "Event Script*" : "Event Script";

    public int SelectedTabIndex
    {
        get => _selectedTabIndex;
        set
        {
            _selectedTabIndex = value;
            RaisePropertyChanged(nameof(SelectedTabIndex));
        }
    }

    public ObservableCollection<EventTypeViewModel> EventTypes { get; private set; }

    public ObservableCollection<EventTypeViewModel> EventTargetTypes { get; private set; }

    public bool IsOrderNotificationVisible => GetIsOrderNotificationVisible();

    /// <summary>
    /// Read-only when either the protocol permission or the security operation check denies script
    /// editing.
    /// </summary>
    public bool IsReadOnly => !_permissions.CanModifyScripts || !_operationPermission;

    public string OperateButtonText
    {
        get
        {
            if (EventExists)
                return EventValid ? "Remove Event" : "Recreate Event";

            return "Create Event";
        }
    }

    #endregion

    #region commands

    private string GetMessageText()
    {
        if (!CanProcessEvent)
        {
            return "The event file could not be parsed. Please fix the error manually or recreate the event (this will delete the existing corrupt event script).";
        }


        // For "BeforeFirstItemLoaded" the pair is ("local", "global"), so the text says the local
        // event runs before the global one; any other type says the global event runs before the
        // assay-level one.
        var (secondaryScope, primaryScope) = SelectedEventType?.Name == "BeforeFirstItemLoaded" ? ("local", "global") : ("global", "assay");
        return $"A {secondaryScope} {SelectedEventType?.Name} event also exists; the {secondaryScope}-level event will be executed before the {primaryScope}-level event.";
    }

    #endregion

    private void PopulateTypes()
    {
        // Names and values are both sorted by the same name string so that index i in one array
        // pairs with index i in the other in the Select below.
        var allEventTypeNames = Enum.GetNames(typeof(EventType))
            .OrderBy(name => name).ToArray();
        var allEventTypeInstances = Enum.GetValues(typeof(EventType)).Cast<EventType>()
            .OrderBy(type => type.ToString()).ToArray();

        EventTypes = new ObservableCollection<EventTypeViewModel>(
            allEventTypeNames.Select((name, index) => new EventTypeViewModel(name, allEventTypeInstances[index])));

        EventTargetTypes = new ObservableCollection<EventTypeViewModel>
        {
            _localEventTargetTypeViewModel, //local
            _globalEventTargetTypeViewModel //global
        };
    }

    internal void SelectDefaultEventType()
    {
        // Preference order: first type alphabetically with a local file, then first with a global
        // file, then the first type with the local destination.
        var firstOrDefault = EventTypes.FirstOrDefault(x => TypeExist(x.Name));
        if (firstOrDefault != null)
        {
            ChangeSelection(firstOrDefault, _localEventTargetTypeViewModel);
            return;
        }

        var globalEventType = EventTypes.FirstOrDefault(x => TypeExist(x.Name, true));

        if (globalEventType != null)
        {
            ChangeSelection(globalEventType, _globalEventTargetTypeViewModel);
            return;
        }

        ChangeSelection(EventTypes.First(), _localEventTargetTypeViewModel);
    }

    private void UpdateSelectorItems()
    {
        foreach (var item in EventTypes)
        {
            // The last target item is the global destination, so each type's Exists flag reflects
            // the folder currently selected.
            item.Exists = TypeExist(item.Name, SelectedEventDestination== EventTargetTypes.Last());
        }

        // The destination items show whether the selected type has a file in each folder.
        _localEventTargetTypeViewModel.Exists = TypeExist(SelectedEventType?.Name);
        _globalEventTargetTypeViewModel.Exists = TypeExist(SelectedEventType?.Name, true);
    }

    private void OwnOnPermissionsChanged(object sender, EventArgs e)
    {
        foreach (var tab in _tabs)
            tab.SetReadOnlyState(IsReadOnly);
        // Drops the edited flag so the apply command disables once editing is no longer allowed.
        if (IsReadOnly)
            IsEdited = false;
        RaisePropertyChanged(nameof(IsReadOnly));
    }

    private void OnStateChanged(object sender, EventArgs e)
    {
        // Any tab edit hides the previous validation result and adds the asterisk to the title
        // through EventEditorTitle.
        ErrorText = string.Empty;
        HasErrors = false;
        IsValidationNotificationMessageVisible = false;
        IsEdited = true;
        RaisePropertyChanged(nameof(EventEditorTitle));
    }

    private bool TypeExist(string typeName, bool globalEvent=false)
    {
        // Matches file names case-insensitively against "<typeName>.script.xml" in the local or
        // global list.
        return (globalEvent
                ? _scriptFolderData.GlobalScriptFilePaths
                : _scriptFolderData.ScriptFilePaths)
            .Any(filePath =>
                string.Equals(Path.GetFileName(filePath), $"{typeName}.script.xml", StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Shared setter for both selectors; isEventTypeSelector chooses which backing field and
    /// property name are affected.
    /// </summary>
    private void ChangeEventSelector(EventTypeViewModel newSelection, bool isEventTypeSelector = false)
    {
        var destinationTypeSelector = !isEventTypeSelector;
        _isValid = true;

        // Update current selection and raise PropertyChanged for correct item
        var newPropertyItem = isEventTypeSelector ? _selectedEventType : _selectedEventDestination;
        // newPropertyItem holds the selection currently in place, which is what a declined change
        // restores.
        var newPropertyName = isEventTypeSelector ? nameof(SelectedEventType) : nameof(SelectedEventDestination);
        if (newPropertyItem == newSelection)
        {
            // Updated element and selection are the same
            return;
        }

        void AssignSelection(EventTypeViewModel selection)
        {
            if (destinationTypeSelector)
                _selectedEventDestination = selection;
            else
                _selectedEventType = selection;
        }

        if (!ConfirmPendingChanges())
        {
            // The bound control already shows the new value, so it is accepted first and the old
            // one is restored at ContextIdle, after the binding has finished pushing the new
            // value, letting the revert reach the control.
            void RestoreSelection()
            {
                AssignSelection(newPropertyItem);
                RaisePropertyChanged(newPropertyName);
            }

            // Accept the new value first, then restore the previous selection.
            AssignSelection(newSelection);
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(RestoreSelection), DispatcherPriority.ContextIdle);
            return;
        }

        AssignSelection(newSelection);

        // Reloads the file for the new selection and clears the undo stack so undo cannot step
        // back into another event's code.
        SetEventTypesStates(true);
        UpdateSelectorItems();

        RaisePropertyChanged(newPropertyName);
        RaiseEventSelectionChanged();
        RaiseEventSelectionChanged(SelectedEventType?.Type);
    }

    private void OnApplyEvent()
    {
        // No file for the selected type and destination means the protocol data cannot be read.
        if (SelectedEventPath == null)
        {
            ShowEventReadError();
            return;
        }

        foreach (var tab in _tabs)
        {
            // Tabs are saved in order and the first failure stops the apply; TrySaveTab already
            // showed its message.
            if (!TrySaveTab(tab))
                return;
        }

        // Validation runs on _script after the tabs have written their changes into it.
        if (!Validate())
        {
            this.ValidationNotificationType = NotificationPanelType.Error;
            this.IsSuccessfullyApplied = false;
            HasErrors = true;
            this.IsValidationNotificationMessageVisible = true;
            return;
        }

        // Serialize the script to the event file.
        var isSerializeSuccessful = ModelSerializer.SerializeToFile(_script, SelectedEventPath);
        this.ValidationNotificationType = NotificationPanelType.Success;
        this.IsSuccessfullyApplied = true;
        RaiseEventEdited(SelectedEventType?.Type, SelectedEventDestinationType);
        // Reloads from the file just written, without clearing undo, and resets IsEdited so the
        // apply button disables.
        SetEventTypesStates();
        HasErrors = false;
        this.IsValidationNotificationMessageVisible = true;
    }

    private bool Validate()
    {
        // Referenced assemblies and namespaces must be loaded into the validator before the code
        // is compiled against the event type.
        _validator.UpdateAssemblies(_script.Assemblies,_script.Namespaces);
        return _validator.GetIsCodeValid(_script.Code, SelectedEventType?.Type);
    }


    private void SetEventTypesStates(bool clearUndoStack=false)
    {
        _isValid = true;

        if (EventExists)
        {
            try
            {
                // Deserializing replaces _script, so unsaved tab edits are discarded here.
                _script = ModelSerializer.DeserializeFile<Script>(SelectedEventPath);
                ShowEventTypeData();
                if (clearUndoStack)
                    _codeTabViewModel.CodeEditorViewModel.ClearUndoStack();
            }
            catch
            {
                _isValid = false;
                RaisePropertyChanged(nameof(IsOrderNotificationVisible));
            }
        }
        else
        {
            // Clear editing tabs.
            foreach (var tab in _tabs)
                tab.ClearContent();
        }
        // Runs in all three cases, leaving the editor unedited and free of errors.
        IsEdited = false;
        RaisePropertyChanged(nameof(EventEditorTitle));
        ErrorText = string.Empty;
        HasErrors = false;
    }

    private void OnAddOrRemoveEventCommand()
    {
        // Check if the event is invalid.
        if (!_isValid)
        {
            // The file is invalid, recreate it.
            if (!DeleteFile())
                return;
        }
        
        if (EventExists) 
        {
            if(!DeleteFile())
                return;
            SelectedTabIndex = 0; // switch tabs to code editor
        }
        else // Create event.
        {
            var script = new Script { Code = string.Empty };

            // Only the local name picks the local folder; every other destination writes to the
            // global folder.
            var scriptFolderPath = Equals(SelectedEventDestination.Name, LocalEventTarget)
                ? _scriptFolderData.LocalEventScriptsFolder
                : _scriptFolderData.GlobalEventScriptsFolder;

            // e.g. type "BeforeFirstItemLoaded" gives "<folder>\BeforeFirstItemLoaded.script.xml",
            // the same name TypeExist and SelectedEventPath look for.
            var filePath = Path.Combine(scriptFolderPath, $"{SelectedEventType.Name}.script.xml");

            // Create the script file.
            try
            {
                var isSerializeSuccessful = ModelSerializer.SerializeToFile(script, filePath);
            }
            catch (DirectoryNotFoundException directoryNotFoundException)
            {
                Logger.Error(directoryNotFoundException.Message, directoryNotFoundException);
                ShowEventReadError();
                return;
            }
        }


        // Listeners are told about both creation and deletion, then the editor reloads from disk
        // and all selection-dependent bindings refresh.
        RaiseEventEdited(SelectedEventType?.Type, SelectedEventDestinationType);
        SetEventTypesStates(true);
        UpdateSelectorItems();
        RaiseEventSelectionChanged();
    }
    private void ShowEventReadError()
    {
        Container.Resolve<ISaamProvider>().Display(KnownNotifications.ProtocolDataMissedError, SaamMessageType.Error, true, false,
            "The local protocol data is missing or inaccessible. Please restart the application. See detailed information in logs");
    }

    /// <summary>
    /// Returns false after showing the exception message, so callers stop before creating or
    /// reloading.
    /// </summary>
    private bool DeleteFile()
    {
        try
        {
            File.Delete(SelectedEventPath);
            return true;
        }
        catch (Exception ex)
        {
            ShowMessageBoxOkError(ex.Message);
            return false;
        }
    }

    internal bool TrySaveTab(AssemblyItemViewModel tab)
    {
        // Unchanged tabs count as saved.
        if (!tab.HasChanges)
            return true;
        var success = tab.TrySaveConfiguration(out var message);
        if (success)
        {
            // Re-pushes _script to every tab so the others reflect what this tab just saved.
            ShowEventTypeData();
            return success;
        }

        ShowMessageBoxOkError(message);

        return success;
    }

    private void ShowMessageBoxOkError(string message)
    {
        MessageBoxManager.Show(message, EditorTitle, MessageBoxButton.OK,
            MessageBoxImage.Exclamation);
    }

    private void ShowEventTypeData()
    {
        // A type item without an enum value leaves the tabs unchanged.
        if (SelectedEventType.Type == null)
            return;

        foreach (var tab in _tabs)
        {
            tab.SetContext(_script, SelectedEventType.Type.Value, SelectedEventDestinationType);
        }
    }

    /// <summary>
    /// Returns true when the caller may continue, e.g. switch selection, and false to keep the
    /// current event open.
    /// </summary>
    internal bool ConfirmPendingChanges()
    {
        var isAssay = SelectedTabIndex == 3;
        if (IsEdited == false)
            return true;

        // Unlike TrySaveTab, every tab is saved here whether or not it has changes.
        foreach (var tab in _tabs)
        {
            if (!tab.TrySaveConfiguration(out var message))
                return PromptEditProtocol();
        }


        if (isAssay)
        {
            // Validate script xml.
            if (!XmlTabViewModel.Validate(out var message))
                return PromptEditProtocol();
        }
        ShowEventTypeData();
        // Code is checked after the tabs were given the saved _script, so the editor validates the
        // merged state.
        if (!CodeTabViewModel.CodeEditorViewModel.ValidateEditorCode(out var error))
            return PromptEditProtocol();
        // Prompt to save.
        var saveProtocolResult = MessageBoxManager.Show("Do you want to apply these changes (if No is selected these changes will be lost)?", EditorTitle, MessageBoxButton.YesNoCancel,
            MessageBoxImage.Question);
        switch (saveProtocolResult)
        {
            case MessageBoxResult.Cancel:
                return false;

            case MessageBoxResult.Yes:
                // Returns true even if applying fails validation; the failure is only shown in the
                // notification panel.
                OnApplyEvent();
                return true;

            case MessageBoxResult.No: // Reset to event file.
                // Discards edits by reloading the file.
                SetEventTypesStates(true);
                return true;

            default:
                throw new NotSupportedException(saveProtocolResult.ToString());
        }
    }

    /// <summary>
    /// Yes keeps the user on the current event to fix errors; No discards the edits by reloading
    /// and lets the caller continue.
    /// </summary>
    private bool PromptEditProtocol()
    {
        var saveProtocolResult = MessageBoxManager.Show("Script Xml contains errors. Do you want to fix them before continue (if No is selected these changes will be lost)?", EditorTitle, MessageBoxButton.YesNo,
            MessageBoxImage.Question);
        switch (saveProtocolResult)
        {
            case MessageBoxResult.Yes:
                return false;

            case MessageBoxResult.No:
                SetEventTypesStates(true);
                return true;

            default:
                throw new NotSupportedException(saveProtocolResult.ToString());
        }
    }

    /// <summary>
    /// No notification is sent when no event type with a value is selected.
    /// </summary>
    protected virtual void RaiseEventEdited(EventType? type, EventDestinationType destinationType)
    {
        if (type != null)
            EventEdited?.Invoke(this, new EventEditedEventArgs(type.Value, destinationType));
    }

    /// <summary>
    /// Refreshes every computed property that depends on the selection, the file's existence or
    /// _isValid.
    /// </summary>
    private void RaiseEventSelectionChanged()
    {
        this.RaisePropertyChanged(nameof(EventExists));
        this.RaisePropertyChanged(nameof(OperateButtonText));
        this.RaisePropertyChanged(nameof(IsOrderNotificationVisible));
        this.RaisePropertyChanged(nameof(MessageType));
        this.RaisePropertyChanged(nameof(MessageText));
        this.RaisePropertyChanged(nameof(EventValid));
        this.RaisePropertyChanged(nameof(CanProcessEvent));
    }

    protected virtual void RaiseEventSelectionChanged(EventType? type)
    {
        if (type != null)
            EventSelectionChanged?.Invoke(this, type.Value);
    }

    private bool OnCanApplyEvent()
    {
        // Apply is available only while there are pending edits.
        return IsEdited;
    }

    /// <summary>
    /// Changes the selection for both the event-type and event destination.
    /// </summary>
    private void ChangeSelection(EventTypeViewModel eventTypeViewModel, EventTypeViewModel globalSelection)
    {
        // The destination is set first so that the type change loads the file from the intended
        // folder and flags existence against it.
        ChangeEventSelector(globalSelection);
        ChangeEventSelector(eventTypeViewModel, true);
    }
}
