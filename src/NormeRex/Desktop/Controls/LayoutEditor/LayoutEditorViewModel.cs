/*
 * Serves as the view model of the layout editor. It works on the LayoutBuilder resolved from the
 * dependency container, whose UserLayout holds containers (plates) of positions. Plate-level edits
 * here (clear, add, duplicate, remove, reorder) go through an UndoRedoStack so they can be undone.
 * After each change it rebuilds derived state: the Plate background for the current container, the
 * Plates thumbnail list for multi-plate layouts, the calibrator curves, save availability and tip
 * notifications. Read-only mode overrides the edit mode and disables saving, plate removal and
 * undo/redo. Saving validates the layout and raises LayoutSaved only when there are no errors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Windows;
using FillSettingsEditorHost;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls.LayoutEditor.CanvasBehavior;
using NormeRex.Desktop.Controls.LayoutEditor.Models;
using NormeRex.Desktop.Controls.LayoutEditor.Observer;
using NormeRex.Desktop.Controls.LayoutEditor.PlateCanvasControl;
using NormeRex.Desktop.Controls.LayoutEditor.UndoRedo;
using NormeRex.Desktop.Controls.LayoutEditor.ViewModels;
using NormeRex.Desktop.Controls.LayoutEditor.ViewModels.MenuActions;
using NormeRex.Desktop.Tools;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.LayoutRendering;
using NormeRex.PlugIns.Saam;
using IDependencyContainer = NormeRex.PlugIns.IDependencyContainer;

namespace NormeRex.Desktop.Controls.LayoutEditor
{
    /// <summary>
    /// Observes FillEditSettingsViewModel so that a change of the selected sample type switches the
    /// editor back to Fill mode, and owns the dependency container, which it disposes.
    /// </summary>
    public class LayoutEditorViewModel : ViewModelBase, Observer.IObserver<FillEditSettingsViewModel>, IDisposable
    {
        #region Private feilds

        /// <summary>
        /// Resolved once from the container; each Do call passes LayoutBuilder.UserLayout as the
        /// object the command acts on.
        /// </summary>
        private readonly UndoRedoStack<Data.Layout.LayoutDetails.Layout> undoRedoStack;
        private readonly CanvasBehaviorFactory canvasBehaviorFactory;

        private readonly FillEditSettingsViewModel fillEditSettings;
        /// <summary>
        /// Handle returned by Subscribe; disposing it in Dispose stops OnChanged callbacks.
        /// </summary>
        private readonly IDisposable fillEditSettingsObserver;
        private readonly IDependencyContainer container;

        /// <summary>
        /// Stays null until InitUndoRedoActions runs, which is why CheckUndoRedoStackReadOnlyStatus
        /// guards against null.
        /// </summary>
        private IEnumerable<MenuActionViewModelBase> undoRedoActions;
        private bool showPlateCurves;
        private double platePreviewWidth;
        private bool isReadOnly;
        private bool isPreviewEdit;
        private bool isPopulationMultiple;
        private int selectedPlateIndex;
        private InnerLayout plate;
        private FillSettingsEditorControlViewModel fillSettingsEditor;
        /// <summary>
        /// InitializeData overwrites this with Erase, so Fill is only the value before construction
        /// ends.
        /// </summary>
        private LayoutEditMode editModeMode = LayoutEditMode.Fill;
        /// <summary>
        /// Raw result of CheckCanSave; the public IsSaveAvailable getter also masks it with
        /// IsReadOnly.
        /// </summary>
        private bool isSaveAvailable;

        #endregion
        #region Public events and properties

        public LayoutEditorViewModel(IDependencyContainer container)
        {
            // A null container is rejected before anything else touches it.
            this.container = container ?? throw new ArgumentNullException(nameof(container));
            // Editor types are registered before the first Resolve below.
            ContainerExtensions.RegisterEditorTypes(this.Container);
            this.fillEditSettings = this.Container.Resolve<FillEditSettingsViewModel>();
            // OnChanged on this instance becomes the callback for settings changes.
            this.fillEditSettingsObserver = this.FillEditSettings.Subscribe(this);
            this.FillSettingsEditor = this.Container.Resolve<FillSettingsEditorControlViewModel>();
            this.undoRedoStack = this.Container.Resolve<UndoRedoStack<Data.Layout.LayoutDetails.Layout>>();
            this.canvasBehaviorFactory = new CanvasBehaviorFactory(container);

            this.SaveCommand = new RelayCommand(() => this.SaveExecute());
            this.ClearPlateCommand = new RelayCommand(() => this.ClearPlateExecute());
            this.AddPlateCommand = new RelayCommand(() => this.AddPlateExecute());
            this.RemovePlateCommand = new RelayCommand(() => this.RemovePlateExecute());
            this.DuplicatePlateCommand = new RelayCommand(() => this.DuplicatePlateExecute());
            this.OpenFillSettingsEditorCommand = new RelayCommand(() => this.OpenFillSettingsEditorExecute());

            // Dispose detaches these three handlers by resolving LayoutBuilder and SettingsEditor
            // again, so unsubscribing only takes effect when the container returns the same
            // instances.
            this.LayoutBuilder.LayoutContainerChanged += this.LayoutBuilder_LayoutContainerChanged;
            this.SettingsEditor.Finished += this.SettingsEditor_EditStarted;
            this.SettingsEditor.StateChanged += this.SettingsEditor_EditCompleted;

            // Runs last because it uses the resolved services, the undo stack and the handlers set
            // up above.
            this.InitializeData();
        }

        private UndoRedoStack<Data.Layout.LayoutDetails.Layout> UndoRedoStack => this.undoRedoStack;

        private CanvasBehaviorFactory CanvasBehaviorFactory => this.canvasBehaviorFactory;

        private FillEditSettingsViewModel FillEditSettings => this.fillEditSettings;

        private IDisposable FillEditSettingsObserver => this.fillEditSettingsObserver;

        private IDependencyContainer Container => this.container;

        /// <summary>
        /// These properties call Resolve on every read instead of caching the result.
        /// </summary>
        private IMainWindow MainWindow => this.Container.Resolve<IMainWindow>();

        private ILayoutRenderer LayoutRenderer => this.Container.Resolve<ILayoutRenderer>();

        private ISaamProvider SaamProvider => this.Container.Resolve<ISaamProvider>();

        private IMessageBoxManager MessageBoxManager => this.Container.Resolve<IMessageBoxManager>();

        private LayoutBuilder LayoutBuilder => this.Container.Resolve<LayoutBuilder>();

        private IPlateEventSource SettingsEditor => this.Container.Resolve<IPlateEventSource>();

        private IContextHelp Help => this.Container.Resolve<IContextHelp>();

        private FillSettings.UserSettings UserSettings => this.Container.Resolve<FillSettings.UserSettings>();

        public IEnumerable<MenuActionViewModelBase> UndoRedoActions
        {
            get => this.undoRedoActions;
            set => this.undoRedoActions = value;
        }

        #region CurveData

        /// <summary>
        /// Written only by UpdateCalibrators, which raises the change notification itself after
        /// rebuilding Curves.
        /// </summary>
        public bool ShowPlateCurves
        {
            get => this.showPlateCurves;
            private set => this.showPlateCurves = value;
        }

        /// <summary>
        /// Each PlateViewModel receives this same instance in AddPlate. UpdateCalibrators clears
        /// and refills it in place, so every plate sees the rebuilt curves.
        /// </summary>
        private ObservableCollection<CurveViewModel> Curves { get; } =
            new ObservableCollection<CurveViewModel>();

        #endregion CurveData

        /// <summary>
        /// No change notification is raised; the setter pushes the width to every existing plate,
        /// and AddPlate reapplies it to new ones.
        /// </summary>
        public double PlatePreviewWidth
        {
            get => this.platePreviewWidth;
            set
            {
                this.platePreviewWidth = value;
                this.UpdatePlatePreviewWidth();
            }
        }

        /// <summary>
        /// The dependent getters all read IsReadOnly, so their notifications are raised here. The
        /// edit mode, notifications and undo/redo actions are then brought in line with the new
        /// value.
        /// </summary>
        public bool IsReadOnly
        {
            get => this.isReadOnly;
            set
            {
                this.isReadOnly = value;
                this.RaisePropertyChanged(nameof(this.IsReadOnly));
                this.RaisePropertyChanged(nameof(this.IsSaveAvailable));
                this.RaisePropertyChanged(nameof(this.IsPlateRemoveAvailable));
                this.UpdateEditMode();
                this.CheckMultiplePlateCheckNotification();
                this.CheckUndoRedoStackReadOnlyStatus();
            }
        }

        /// <summary>
        /// Set true by the settings editor's Finished event and false by its StateChanged event.
        /// </summary>
        public bool IsInPreviewEdit
        {
            get => this.isPreviewEdit;
            set
            {
                this.isPreviewEdit = value;
                this.RaisePropertyChanged(nameof(this.IsInPreviewEdit));
            }
        }

        /// <summary>
        /// Set once in InitializeData from UserLayout.IsMultiple; the private setter raises
        /// nothing, so the caller raises the notification.
        /// </summary>
        public bool IsPopulationMultiple
        {
            get => this.isPopulationMultiple;
            private set => this.isPopulationMultiple = value;
        }

        /// <summary>
        /// Holds one thumbnail per container, at the same index, in multi-plate layouts. Drag
        /// reordering raises Move, which Plates_CollectionChanged records as an undoable command.
        /// </summary>
        public ObservableCollection<PlateViewModel> Plates { get; } = new ObservableCollection<PlateViewModel>();

        /// <summary>
        /// Gets or sets the index of the selected <see cref="Plate"/>.  Changing this value will change the
        /// <see cref="Plate"/> property to match the plate at the selected index.
        /// </summary>
        public int SelectedPlateIndex
        {
            get => this.selectedPlateIndex;
            // The value is stored and announced before the negative check. A non-negative value is
            // passed to LoadPlate as a container index without an upper-bound check, so it has to
            // name an existing container.
            set
            {
                this.selectedPlateIndex = value;
                this.RaisePropertyChanged(nameof(this.SelectedPlateIndex));
                if (value < 0)
                {
                    return; // May be -1 if we just removed the plate at this index. The view may end up sending this value into the prior statement.
                }

                this.LoadPlate(this.selectedPlateIndex);
                this.RaisePropertyChanged(nameof(this.IsPlateRemoveAvailable));
            }
        }

        /// <summary>
        /// Replaced as a whole by UpdateBackgrounds rather than changed in place, so its property
        /// change is what tells the view to redraw.
        /// </summary>
        public InnerLayout Plate
        {
            get => this.plate;
            set
            {
                this.plate = value;
                this.RaisePropertyChanged(nameof(this.Plate));
            }
        }

        /// <summary>
        /// Each read creates a new behavior for the current mode; UpdateEditMode raises this
        /// property so bindings pick up the new object.
        /// </summary>
        public ICanvasBehavior EditBehavior => this.CanvasBehaviorFactory.Create(this.EditMode);

        public FillSettingsEditorControlViewModel FillSettingsEditor
        {
            get => this.fillSettingsEditor;
            set => this.fillSettingsEditor = value;
        }

        /// <summary>
        /// Internal use only. Consumers should use <see cref="IsFillMode"/>, <see cref="IsEraseMode"/>,
        /// and <see cref="IsReadOnly"/>.
        /// </summary>
        private LayoutEditMode EditMode
        {
            // ReadOnly masks the stored mode without changing it, so clearing IsReadOnly brings
            // back the previous Fill or Erase mode.
            get => this.IsReadOnly ? LayoutEditMode.ReadOnly : this.editModeMode;
            set
            {
                this.editModeMode = value;
                this.UpdateEditMode();
            }
        }

        public bool IsFillMode
        {
            get => this.EditMode == LayoutEditMode.Fill;
            // Setting false selects Erase, so the two properties act as a pair. While read-only
            // both getters return false, even though the setter still stores the mode.
            set => this.EditMode = value ? LayoutEditMode.Fill : LayoutEditMode.Erase;
        }

        public bool IsEraseMode
        {
            get => this.EditMode == LayoutEditMode.Erase;
            set => this.EditMode = value ? LayoutEditMode.Erase : LayoutEditMode.Fill;
        }

        /// <summary>
        /// Raises every property derived from EditMode; both IsReadOnly and EditMode changes go
        /// through here.
        /// </summary>
        private void UpdateEditMode()
        {
            this.RaisePropertyChanged(nameof(this.IsFillMode));
            this.RaisePropertyChanged(nameof(this.IsEraseMode));
            this.RaisePropertyChanged(nameof(this.IsFillSettingsEditorAvailable));
            this.RaisePropertyChanged(nameof(this.EditBehavior));
        }

        public bool IsSaveAvailable
        {
            get => !this.IsReadOnly && this.isSaveAvailable;
            set
            {
                this.isSaveAvailable = value;
                this.RaisePropertyChanged(nameof(this.IsSaveAvailable));
            }
        }

        /// <summary>
        /// Plates is populated only for multi-plate layouts, so a single-plate layout never offers
        /// removal, and at least two plates must remain before one can go.
        /// </summary>
        public bool IsPlateRemoveAvailable => !this.IsReadOnly && this.Plates.Count > 1;

        public bool IsFillSettingsEditorAvailable => !this.IsReadOnly && this.IsFillMode;

        #endregion

        #region Public commands

        public RelayCommand SaveCommand { get; }
        public RelayCommand ClearPlateCommand { get; }
        public RelayCommand AddPlateCommand { get; }
        public RelayCommand RemovePlateCommand { get; }
        public RelayCommand DuplicatePlateCommand { get; }
        public RelayCommand OpenFillSettingsEditorCommand { get; }

        #endregion

        #region Command implementation

        /// <summary>
        /// "Save Layout" command.
        /// </summary>
        private void SaveExecute()
        {
            this.ExecuteSaveLayout();
        }

        private void ClearPlateExecute()
        {
            this.ExecuteClearPlate();
        }

        /// <summary>
        /// The container is inserted first. Curves are then rebuilt, since UpdateCalibrators adds
        /// one curve per container, and each plate reloads its curve selection against the new
        /// list. Example: with 2 plates the new one is container 2 and becomes selected; its
        /// positions are all unused, so CheckCanSave turns saving off.
        /// </summary>
        private void AddPlateExecute()
        {
            this.ExecuteAddPlate();
            this.UpdateCalibrators();
            foreach (var plate in this.Plates)
            {
                plate.LoadSelectedCurveIndex();
            }
            this.SelectedPlateIndex = this.LayoutBuilder.UserLayout.Containers.Count - 1;
            this.CheckCanSave();
            this.CheckFillAllTipStatus();
        }

        /// <summary>
        /// After removal every index may shift, so the whole thumbnail list is rebuilt and the
        /// selection returns to the first plate.
        /// </summary>
        private void RemovePlateExecute()
        {
            this.ExecuteRemovePlate(this.SelectedPlateIndex);
            this.UpdateCalibrators();
            this.InitializePlates();
            this.SelectedPlateIndex = 0;
            this.CheckCanSave();
            this.CheckFillAllTipStatus();
        }

        /// <summary>
        /// Follows the same sequence as AddPlateExecute. The copy keeps the source's used
        /// positions, so saving is not blocked by the new plate.
        /// </summary>
        private void DuplicatePlateExecute()
        {
            this.ExecuteDuplicatePlate(this.SelectedPlateIndex);
            this.UpdateCalibrators();
            foreach (var plate in this.Plates)
            {
                plate.LoadSelectedCurveIndex();
            }
            this.SelectedPlateIndex = this.LayoutBuilder.UserLayout.Containers.Count - 1;
            this.CheckCanSave();
            this.CheckFillAllTipStatus();
        }

        /// <summary>
        /// Only resets the settings editor source; preview state then follows its Finished and
        /// StateChanged events handled further down.
        /// </summary>
        private void OpenFillSettingsEditorExecute()
        {
            this.SettingsEditor.Reset();
        }

        #endregion

        #region LayoutSaved event

        /// <summary>
        /// Raised with the live UserLayout object, and only after validation passes.
        /// </summary>
        public event Action<Data.Layout.LayoutDetails.Layout> LayoutSaved;

        #endregion

        /// <summary>
        /// UpdateCalibrators has to run before UpdateStandardCurveSpot, which reads Curves. The
        /// plates and the background are built before the save and tip checks, which read the
        /// current container.
        /// </summary>
        private void InitializeData()
        {
            this.EditMode = LayoutEditMode.Erase;
            this.UpdateCalibrators();
            this.UpdateStandardCurveSpot();
            this.InitializePlates();
            this.UpdateBackgrounds();
            this.CheckCanSave();
            this.CheckFillAllTipStatus();
            
            this.IsPopulationMultiple = this.LayoutBuilder.UserLayout.IsMultiple;
            this.RaisePropertyChanged(nameof(this.IsPopulationMultiple));
            this.CheckMultiplePlateNotification();

            this.UndoRedoStack.UndoRedoExecuted += this.UndoRedoStack_UndoRedoExecuted;
            this.Plates.CollectionChanged += this.Plates_CollectionChanged;
            this.InitUndoRedoActions();
        }

        /// <summary>
        /// Applies to multi-plate layouts with at least one calibrator curve. Null curve references
        /// on each container are filled from the first curve, which is the entry UpdateCalibrators
        /// creates for the first calibrator with plate argument 0. These writes go straight to the
        /// containers, not through the undo stack.
        /// </summary>
        private void UpdateStandardCurveSpot()
        {
            if (!this.LayoutBuilder.UserLayout.IsMultiple || this.Curves.Count <= 0)
            {
                return;
            }

            foreach (var container in this.LayoutBuilder.UserLayout.Containers)
            {
                container.UseCurveType = container.UseCurveType ?? this.Curves.First().GetSampleTypeId;
                container.UseCurveContainer = container.UseCurveContainer ?? this.Curves.First().GetPlateNumber;
            }
        }

        /// <summary>
        /// The link in the message is routed to OpenMultiPlateGroupNumberingHelp through the
        /// LinkAction.
        /// </summary>
        private void CheckMultiplePlateNotification()
        {
            if (this.LayoutBuilder.UserLayout.IsMultiple)
            {
                this.SaamProvider.Display(
                    KnownNotifications.MultiplePlateTipInformation,
                    SaamMessageType.Information,
                    true, true,
                    "The numbering for each sample group on each and every plate should always start at 1. (When the data analysis is performed the group numbering will be made contiguous across plates.) <a>More...</a>",
                    new LinkAction(this.OpenMultiPlateGroupNumberingHelp));
            }
        }

        /// <summary>
        /// Both actions are bound to the UserLayout that exists now and start with the current
        /// IsReadOnly value; later changes reach them through CheckUndoRedoStackReadOnlyStatus.
        /// </summary>
        private void InitUndoRedoActions()
        {
            this.UndoRedoActions = new MenuActionViewModelBase[]
            {
                new UndoMenuAction(this.UndoRedoStack, this.LayoutBuilder.UserLayout),
                new RedoMenuAction(this.UndoRedoStack, this.LayoutBuilder.UserLayout)
            };
            foreach (var action in this.UndoRedoActions)
            {
                action.SetIsReadOnly(this.IsReadOnly);
            }
            this.RaisePropertyChanged(nameof(this.UndoRedoActions));
        }

        /// <summary>
        /// What gets refreshed after an undo or redo depends on the command type. A CanvasTransform
        /// refreshes the background and one thumbnail. Commands matched by ObjectToTargetCast or
        /// DragStateTryCast rebuild the thumbnails. Those matched by PlateSelectionTryCastB or
        /// TrackerTryCast also rebuild the curves. Save and tip checks run in every case.
        /// </summary>
        private void UndoRedoStack_UndoRedoExecuted(ICommand<Data.Layout.LayoutDetails.Layout> command)
        {
            // The command carries its own ContainerIndex, so the re-rendered thumbnail is the one
            // that changed, even if it is not the current plate.
            var sampleCommand = command as CanvasTransform;
            if (sampleCommand != null)
            {
                this.UpdateBackgrounds();
                this.UpdatePlates(sampleCommand.ContainerIndex);
            }
            else if (ObjectToTargetCast.TryCast(command) != null || DragStateTryCast.TryCast(command) != null)
            {
                this.InitializePlates();
            }
            else if (PlateSelectionTryCastB.TryCast(command) != null || TrackerTryCast.TryCast(command) != null)
            {
                this.UpdateCalibrators();
                this.InitializePlates();
            }

            this.CheckCanSave();
            this.CheckFillAllTipStatus();
        }

        /// <summary>
        /// Clears the current plate as a single CanvasTransform, so one undo restores every
        /// position. Afterwards the fill group is reset to 1 and Fill mode is selected, and with no
        /// used positions left CheckCanSave disables saving.
        /// </summary>
        private void ExecuteClearPlate()
        {
            int sampleTypeId = NormeRex.Data.Layout.LayoutDetails.UnusedType;
            SampleInfo sampleInfo = new SampleInfo(sampleTypeId, 0, null);

            // Keyed by position index, from 0 to NumPositions - 1; every position maps to the same
            // unused SampleInfo with group 0.
            Dictionary<int, CanvasTransform.PositionChange> entities = new Dictionary<int, CanvasTransform.PositionChange>();

            Container container = this.LayoutBuilder.UserLayout.Containers[this.LayoutBuilder.CurrentContainer];

            for (int i = 0; i < this.LayoutBuilder.UserLayout.NumPositions; i++)
            {
                entities.Add(i, new CanvasTransform.PositionChange(container.Positions[i], sampleInfo));
            }

            this.UndoRedoStack.Do(new CanvasTransform(this.LayoutBuilder.CurrentContainer, entities), this.LayoutBuilder.UserLayout);
            this.UpdateBackgrounds();
            this.UpdatePlates();
            this.FillEditSettings.Group = 1;
            this.EditMode = LayoutEditMode.Fill;
            this.CheckCanSave();
            this.CheckFillAllTipStatus();
        }

        /// <summary>
        /// When the selected fill sample type is Unused it returns at once, leaving any displayed
        /// tip as it is. Otherwise it shows the fill-all tip while the current container has no
        /// used position and removes it as soon as one is used.
        /// </summary>
        private void CheckFillAllTipStatus()
        {
            if (this.FillEditSettings.SampleTypeId == NormeRex.Data.Layout.LayoutDetails.UnusedType)
            {
                return;
            }

            if (!this.LayoutBuilder.UserLayout.Containers[this.LayoutBuilder.CurrentContainer].Positions.Any(p => p.IsUsed))
            {
                this.SaamProvider.Display(KnownNotifications.FillAllUnusedSamples, SaamMessageType.Information, true, true, "Double-click on a position to fill the whole layout with the selected sample type.");
            }
            else
            {
                this.SaamProvider.Remove(KnownNotifications.FillAllUnusedSamples);
            }
        }

        /// <summary>
        /// Builds a container of NumPositions entries that all reference one SampleInfo (Unused,
        /// group 1). When calibrator curves exist it points to the first curve, and it is appended
        /// at index Containers.Count.
        /// </summary>
        private void ExecuteAddPlate()
        {
            int sampleTypeId = NormeRex.Data.Layout.LayoutDetails.UnusedType;
            int group = 1;
            SampleInfo sampleInfo = new SampleInfo(sampleTypeId, group, null);

            Container container = new Container(Enumerable.Repeat(sampleInfo, this.LayoutBuilder.UserLayout.NumPositions).ToList());

            if (this.Curves.Count > 0)
            {
                container.UseCurveType = this.Curves.First().GetSampleTypeId;
                container.UseCurveContainer = this.Curves.First().GetPlateNumber;
            }

            int newContainerNumber = this.LayoutBuilder.UserLayout.Containers.Count;

            this.UndoRedoStack.Do(new InsertContainerCommand(container, newContainerNumber), this.LayoutBuilder.UserLayout);
            this.AddPlate(this.LayoutBuilder.UserLayout, newContainerNumber);
        }

        /// <summary>
        /// The new container gets a new list holding the same position entries as the source, plus
        /// its curve references, and is appended after the last container.
        /// </summary>
        private void ExecuteDuplicatePlate(int containerNumber)
        {
            var container = this.LayoutBuilder.UserLayout.Containers[containerNumber];
            var newContainer = new Container(container.Positions.ToArray().ToList())
            {
                UseCurveType = container.UseCurveType,
                UseCurveContainer = container.UseCurveContainer,
            };

            var newContainerNumber = this.LayoutBuilder.UserLayout.Containers.Count;
            this.UndoRedoStack.Do(new InsertContainerCommand(newContainer, newContainerNumber), this.LayoutBuilder.UserLayout);
            this.AddPlate(this.LayoutBuilder.UserLayout, newContainerNumber);
        }

        /// <summary>
        /// The thumbnail is removed at the same index as the container, which relies on Plates and
        /// Containers staying index-aligned.
        /// </summary>
        private void ExecuteRemovePlate(int containerNumber)
        {
            this.UndoRedoStack.Do(new RemoveContainerCommand(containerNumber), this.LayoutBuilder.UserLayout);

            this.Plates.RemoveAt(containerNumber);
        }

        /// <summary>
        /// CurrentContainer is set first because each following update reads it.
        /// </summary>
        private void LoadPlate(int containerNumber)
        {
            this.LayoutBuilder.CurrentContainer = containerNumber;
            this.FillEditSettings.UpdateSampleTypeGroup();
            this.UpdateBackgrounds();
            this.CheckCanSave();
            this.CheckFillAllTipStatus();
        }

        /// <summary>
        /// The link text argument is not used; the topic opened is fixed.
        /// </summary>
        private void OpenMultiPlateGroupNumberingHelp(string ignored)
        {
            this.Help.ShowTopic(@"C_Desktop\D_Editor\Multiple Plate Group Numbering.htm", this.MainWindow.Self);
        }

        /// <summary>
        /// Saving is valid only if every container has at least one used position; the scan stops
        /// at the first empty one. Example: containers [used, empty] gives false. With no
        /// containers the result is true.
        /// </summary>
        public void CheckCanSave()
        {
            bool valid = true;
            foreach (var container in this.LayoutBuilder.UserLayout.Containers)
            {
                bool containerInUse = false;
                foreach (var position in container.Positions)
                {
                    if (position.IsUsed)
                    {
                        containerInUse = true;
                        break;
                    }
                }
                if (!containerInUse)
                {
                    valid = false;
                    break;
                }
            }
            this.IsSaveAvailable = valid;
        }

        /// <summary>
        /// Validates against both the user layout and the assay layouts. Any errors are listed in
        /// one message box and LayoutSaved is not raised.
        /// </summary>
        private void ExecuteSaveLayout()
        {
            string[] validationErrors =
                LayoutDetailsFiltration.ValidateLayout(this.LayoutBuilder.UserLayout, this.LayoutBuilder.AssayLayouts)
                    .ToArray();
            if (validationErrors.Any())
            {
                var text = new StringBuilder();
                text.AppendLine("The layout cannot be saved because it is not valid:\n");
                foreach (var error in validationErrors)
                {
                    text.AppendLine(error);
                }
                this.MessageBoxManager.Show(text.ToString(), "Layout Editor", MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            }
            else
            {
                this.LayoutSaved?.Invoke(this.LayoutBuilder.UserLayout);
            }
        }

        #region Implementation of IObserver<FillEditSettingsViewModel>

        /// <summary>
        /// Stays null until the first OnChanged call.
        /// </summary>
        private int? PreviousSampleTypeId { get; set; }

        /// <summary>
        /// The first notification only records the sample type. Later ones switch to Fill mode only
        /// when the type differs, e.g. 3 then 3 does nothing, while 3 then 5 selects Fill; other
        /// setting changes are ignored here.
        /// </summary>
        public void OnChanged(FillEditSettingsViewModel settings)
        {
            if (this.PreviousSampleTypeId == null)
            {
                this.PreviousSampleTypeId = settings.SampleTypeId;
            }
            else
            {
                if (this.PreviousSampleTypeId != settings.SampleTypeId)
                {
                    this.EditMode = LayoutEditMode.Fill;
                    this.PreviousSampleTypeId = settings.SampleTypeId;
                }
            }
        }

        #endregion

        #region Implementation of IDisposable

        /// <summary>
        /// Handlers are detached and the subscription disposed while the container can still
        /// resolve its services; the container itself is disposed last.
        /// </summary>
        public void Dispose()
        {
            this.LayoutBuilder.LayoutContainerChanged -= this.LayoutBuilder_LayoutContainerChanged;
            this.SettingsEditor.Finished -= this.SettingsEditor_EditStarted;
            this.SettingsEditor.StateChanged -= this.SettingsEditor_EditCompleted;
            this.FillEditSettingsObserver.Dispose();
            ((IDisposable)this.Container)?.Dispose();
        }

        #endregion

        #region Private methods

        private void UpdateBackgrounds()
        {
            // Rebuilt from the current container each time, so any change to UserLayout or
            // CurrentContainer needs a call here to show up.
            this.Plate = new InnerLayout(this.LayoutBuilder.UserLayout, this.LayoutBuilder.CurrentContainer);
        }

        /// <summary>
        /// A value of -1 means the current container. Example: with CurrentContainer 2,
        /// UpdatePlates() re-renders Plates[2]. Single-plate layouts have no thumbnails and skip
        /// this.
        /// </summary>
        private void UpdatePlates(int containerIndex = -1)
        {
            containerIndex = containerIndex == -1 ? this.LayoutBuilder.CurrentContainer : containerIndex;
            if (this.LayoutBuilder.IsMultiPlate)
            {
                if (this.Plates.Count > 0)
                {
                    this.Plates[containerIndex]?.RenderImage();
                }
            }
        }

        /// <summary>
        /// Multi-plate layouts get one thumbnail per container, in order. In both branches
        /// SelectedPlateIndex is assigned, which calls LoadPlate through the setter even if the
        /// index has not changed.
        /// </summary>
        private void InitializePlates()
        {
            if (this.LayoutBuilder.IsMultiPlate)
            {
                this.Plates.Clear();
                for (int i = 0; i < this.LayoutBuilder.UserLayout.Containers.Count; i++)
                {
                    this.AddPlate(this.LayoutBuilder.UserLayout, i);
                }

                if (this.Plates.Count > 0)
                {
                    // -1, left after a removal, becomes 0; any other index is kept and reassigned
                    // so the plate reloads.
                    this.SelectedPlateIndex = this.SelectedPlateIndex == -1 ? 0 : this.SelectedPlateIndex;
                }
            }
            else
            {
                this.SelectedPlateIndex = 0;
            }
        }

        private void UpdatePlatePreviewWidth()
        {
            foreach (var plate in this.Plates)
            {
                plate.Width = this.PlatePreviewWidth;
            }
        }

        /// <summary>
        /// For each calibrator sample type, adds one curve with plate argument 0 and then one per
        /// container, numbered 1 to N. Example: one calibrator and 3 containers give 4 curves.
        /// ShowPlateCurves ends true if any calibrator was found.
        /// </summary>
        private void UpdateCalibrators()
        {
            this.Curves.Clear();
            this.ShowPlateCurves = false;

            var sampleTypes = this.LayoutBuilder.UserLayout.SampleTypes;
            // отображаем калибровочные кривые только в случае, если в раскладку добавлен препарат калибратора
            for (int i = 0; i < sampleTypes.Length; i++)
            {
                var sampleType = sampleTypes[i];
                if (sampleType.IsCalibrator())
                {
                    this.ShowPlateCurves = true;
                    this.Curves.Add(new CurveViewModel(sampleType, 0));

                    for (int j = 0; j < this.LayoutBuilder.UserLayout.Containers.Count; j++)
                    {
                        this.Curves.Add(new CurveViewModel(sampleType, j + 1));
                    }
                }
            }
            this.RaisePropertyChanged(nameof(this.ShowPlateCurves));
        }

        /// <summary>
        /// Only reordering is recorded here. Additions and removals already come from their own
        /// commands, and Clear raises Reset, so rebuilding the list adds nothing to the undo stack.
        /// Example: dragging plate 0 to 2 records ContainerMoveCommand(0, 2).
        /// </summary>
        private void Plates_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Move)
            {
                return;
            }

            this.UndoRedoStack.Do(new ContainerMoveCommand(e.OldStartingIndex, e.NewStartingIndex), this.LayoutBuilder.UserLayout);
        }

        private void AddPlate(Data.Layout.LayoutDetails.Layout sourceLayout, int index)
        {
            // Each thumbnail shares the undo stack and the Curves list, and renders container
            // index of sourceLayout.
            var plate = new PlateViewModel(this.LayoutRenderer, this.UndoRedoStack, sourceLayout, this.Curves, index);
            this.Plates.Add(plate);
            this.UpdatePlatePreviewWidth();
        }

        #endregion
        #region Event handlers
        /// <summary>
        /// Refreshes only the current container's background and thumbnail, then the save and tip
        /// checks.
        /// </summary>
        private void LayoutBuilder_LayoutContainerChanged()
        {
            this.UpdateBackgrounds();
            this.UpdatePlates();
            this.CheckCanSave();
            this.CheckFillAllTipStatus();
        }

        private void SettingsEditor_EditStarted()
        {
            // Raised by the settings editor's Finished event, as wired in the constructor.
            this.IsInPreviewEdit = true;
        }

        /// <summary>
        /// The preview flag is cleared for every result. Only Applied copies the fill settings into
        /// the persisted UserSettings; any other state leaves them unchanged.
        /// </summary>
        private void SettingsEditor_EditCompleted(SelectionState result)
        {
            this.IsInPreviewEdit = false;
            if (result == SelectionState.Applied)
            {
                this.UserSettings.Replicates = this.FillEditSettings.Replicates;
                this.UserSettings.FillDirection = this.FillEditSettings.IsFillDirectionByRow;
                this.UserSettings.IsIncrement = this.FillEditSettings.IsIncrement;
                this.UserSettings.RectangularFill = this.FillEditSettings.IsRectangularFill;
                this.UserSettings.DisplaySettings = this.FillEditSettings.IsShowNextTime;
                this.UserSettings.ReplicatesDirection = this.FillEditSettings.IsRepFillDirectionByRow;
            }
        }
        #endregion
        #region Methods return for IsReadOnly as true
        /// <summary>
        /// When read-only, the multiple-plate tip is replaced by the no-permission warning.
        /// Clearing read-only does not restore either one.
        /// </summary>
        private void CheckMultiplePlateCheckNotification()
        {
            if (this.IsReadOnly)
            {
                this.SaamProvider.Remove(KnownNotifications.MultiplePlateTipInformation);
                this.SaamProvider.Display(KnownNotifications.NoPermissionsForEditLayout, SaamMessageType.Warning, false, false,
                    KnownNotifications.NoPermissionsForEditLayout.Description);
            }
        }

        private void CheckUndoRedoStackReadOnlyStatus()
        {
            // Covers calls from the IsReadOnly setter before InitUndoRedoActions has created the
            // actions.
            if (this.UndoRedoActions?.Any() != true)
            {
                return;
            }

            foreach (var action in this.UndoRedoActions)
            {
                action.SetIsReadOnly(this.IsReadOnly);
            }
        }

        #endregion
    }
}
