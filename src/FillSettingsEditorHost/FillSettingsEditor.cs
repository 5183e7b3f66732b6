/*
 * Derives which fill options a view may enable from the shared FillEditSettingsViewModel and the
 * current selection. The constructor resolves the settings model and LayoutBuilder, subscribes as
 * an observer of the settings and builds the relay commands. Each settings change, or a write to
 * IsSelectionMode, runs RestoreUI, which re-raises PropertyChanged for all computed flags and
 * ColumnWidth. OK and Cancel report through ResultChosen, and Dispose ends the subscription.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Desktop.Controls.LayoutEditor.FillSettings;
using NormeRex.Desktop.Controls.LayoutEditor.Models;
using NormeRex.Desktop.Controls.LayoutEditor.Observer;
using NormeRex.Desktop.Controls.LayoutEditor.ViewModels;
using NormeRex.PlugIns;


namespace FillSettingsEditorHost
{
    internal class FillSettingsEditor : ViewModelBase,
        NormeRex.Desktop.Controls.LayoutEditor.Observer.IObserver<FillEditSettingsViewModel>, IDisposable
    {
        private readonly IDependencyContainer container;
        private readonly IDisposable fillEditSettingsObserver;
        private readonly ICommand resetGroupStartCommand;
        private readonly FillEditSettingsViewModel model;
        private readonly LayoutBuilder layoutBuilder;
        private bool isSingleLine;
        private bool isSelectionMode;
        private readonly ICommand okCommand;
        private readonly ICommand cancelCommand;

        public FillSettingsEditor(IDependencyContainer container)
        {
            this.container = container;
            this.model = container.Resolve<FillEditSettingsViewModel>();
            this.layoutBuilder = container.Resolve<LayoutBuilder>();
            // Reads Settings, so it must follow the model resolution above; the returned token is
            // disposed in Dispose.
            this.fillEditSettingsObserver = Settings.Subscribe(this);
            resetGroupStartCommand = new RelayCommand(ResetGroupStartProcessor);
            okCommand = new RelayCommand(OkCommandProcessor);
            cancelCommand = new RelayCommand(OnCancelProcessor);
            // Publishes initial values for all computed flags.
            RestoreUI();
        }

        private IDependencyContainer Container { get { return container; } }

        private bool IsUnusedSample { get { return Settings.SampleTypeId == NormeRex.Data.Layout.LayoutDetails.UnusedType; } }

        private IDisposable FillSettingsEditorObserver { get { return fillEditSettingsObserver; } }

        private LayoutBuilder LayoutBuilder { get { return layoutBuilder; } }

        public FillEditSettingsViewModel Settings { get { return model; } }

        private bool IsSingleLine
        {
            get { return isSingleLine; }
            set
            {
                Set(ref isSingleLine, value, false, "IsSingleLine");
                // Fill-direction availability depends on this value, so it is re-announced, even
                // when Set found no change.
                this.RaisePropertyChanged("IsFillDirectionSelectionAvailable");
            }
        }

        public bool IsSelectionMode
        {
            get { return isSelectionMode; }
            set
            {
                isSelectionMode = value;
                // Availability rules read this flag, so setting it reruns the full refresh.
                OnChanged(Settings);
            }
        }

        public int ColumnWidth { get { return (IsReplicatesFillDirectionSelectionAvailable) ? 120 : 90; } }

        public bool IsAutoIncrementAvailable { get { return IsSelectionMode || !IsUnusedSample; } }

        public bool IsGroupEditingAvailable { get { return IsSelectionMode && !IsUnusedSample; } }

        public bool IsReplicatesEditingAvailable
        {
            // Outside selection mode, this needs increment on and a sample that is not the unused
            // type.
            get { return IsSelectionMode || (Settings.IsIncrement && !IsUnusedSample); }
        }

        /// <summary>
        /// A rectangular fill allows a direction choice only when the selection is not on a single
        /// line; other fills always allow it.
        /// </summary>
        public bool IsFillDirectionSelectionAvailable { get { return (Settings.IsRectangularFill) ? !IsSingleLine : true; } }

        public bool IsReplicatesFillDirectionSelectionAvailable
        {
            // && binds tighter than ?:, so this is (IsIncrement && IsRectangularFill) ? Replicates
            // > 1 : false; with both on, Replicates 3 gives true and ColumnWidth 120.
            get { return Settings.IsIncrement && (Settings.IsRectangularFill) ? Settings.Replicates > 1 : false; }
        }

        public event Action<SelectionState> ResultChosen;

        public ICommand OkCommand { get { return okCommand; } }

        public ICommand CancelCommand { get { return cancelCommand; } }

        public ICommand ResetGroupStartCommand { get { return resetGroupStartCommand; } }

        public void UpdateIsSingleLine(PageRange range)
        {
            int startIndex = range.Start;
            int endIndex = range.End;
            int width = LayoutBuilder.UserLayout.Width;
            // Ends on the same row count as a single line; ends on different rows count only when
            // their index difference is a multiple of width, i.e. the same column. Width 12: 3 to
            // 27 spans rows 0 and 2 with difference 24, so true; 3 to 20 gives 17, so false. The
            // layout width must be nonzero.
            IsSingleLine = startIndex / width != endIndex / width ? startIndex > endIndex ? (startIndex - endIndex) % width == 0 : (endIndex - startIndex) % width == 0 : true;
        }

        private void OnCancelProcessor()
        {
            // The local copy keeps the null check and the call on one delegate.
            Action<SelectionState> handler = ResultChosen;
            if (handler == null) return;
            handler(SelectionState.On);
        }

        private void OkCommandProcessor()
        {
            Action<SelectionState> handler = ResultChosen;
            if (handler == null) return;
            handler(SelectionState.Off);
        }

        private void ResetGroupStartProcessor()
        {
            Settings.Group = 1;
        }

        /// <summary>
        /// The argument is ignored; every flag is recomputed from Settings.
        /// </summary>
        public void OnChanged(FillEditSettingsViewModel settings)
        {
            RestoreUI();
        }

        private void RestoreUI()
        {
            this.RaisePropertyChanged("IsAutoIncrementAvailable");
            this.RaisePropertyChanged("IsGroupEditingAvailable");
            this.RaisePropertyChanged("IsReplicatesEditingAvailable");
            this.RaisePropertyChanged("IsFillDirectionSelectionAvailable");
            this.RaisePropertyChanged("IsReplicatesFillDirectionSelectionAvailable");
            this.RaisePropertyChanged("ColumnWidth");
        }

        public void Dispose()
        {
            IDisposable fillSettingsEditorObserver = FillSettingsEditorObserver;
            if (fillSettingsEditorObserver == null) return;
            fillSettingsEditorObserver.Dispose();
        }
    }
}
