using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.Desktop.Analysis.ViewModels;
using NormeRex.PlugIns;


namespace ImportWizard
{
    /// <summary>
    /// Base class of a view model of any specific assay section.
    /// </summary>
    class AssaySectionViewModel : 
        AnalysisViewModelBase, IConfigSection, IDisposable
    {
        /// <summary>
        /// Section initialization flag.
        /// </summary>
        protected static bool Initialized;

        /// <summary>
        /// Script Post Execution Synchronization
        /// </summary>
        private IDisposable mPostScriptSyncToken;

        /// <summary>
        /// Indicates whether the synchronization token has already been released.
        /// </summary>
        private bool mDisposed;

        /// <summary>
        /// Base model (in the MVVM sense) - <see cref="ConfigSectionBase"/>.
        /// </summary>
        private readonly ConfigSectionBase mBaseModel;

        /// <summary>
        /// Reference to the IsEnabled property.
        /// </summary>
        private bool mIsEnabled;

        /// <summary>
        /// Reference to the IsActive property.
        /// </summary>
        private bool mIsActive;

        /// <summary>
        /// Reference to the ShouldRender property.
        /// </summary>
        private bool mShouldRender;

        /// <summary>
        /// Reference to the CustomName property.
        /// </summary>
        private string mCustomName;

        /// <summary>
        /// Reference to the HasErrors property.
        /// </summary>
        private bool mHasErrors;

        /// <summary>
        /// Holds a reference to the ErrorSummary property.
        /// </summary>
        private string mErrorSummary;

        /// <summary>
        /// Reference to the IsReadOnly property.
        /// </summary>
        private bool mIsReadonly;

        /// <summary>
        /// Initializes a new instance of the view model.
        /// </summary>
        /// <param name="container">Dependency injection container object.</param>
        /// <param name="baseModel">Base model (MVVM sense) for the view model.</param>
        protected AssaySectionViewModel(IDependencyContainer container, ConfigSectionBase baseModel) : base(container)
        {
            mBaseModel = baseModel;

            // The backing field starts false, so this assignment raises PropertyChanged and
            // StateChanged while no handler can have subscribed yet.
            IsEnabled = true;

            // A null custom name falls back to the section id's string form, so the displayed name
            // is never null at construction.
            CustomName = baseModel.CustomName ?? baseModel.Id.ToString();

            // Passing false lets MVVM Light hold the Cut and CanCut delegates weakly. That is
            // enough because they point at this instance, which owns the command.
            mClipboardCutCommand = new RelayCommand(
                Cut,
                CanCut,
                false
                );

            mClipboardCopyCommand = new RelayCommand(
                Copy,
                CanCopy,
                false
                );

            mClipboardPasteCommand = new RelayCommand(
                Paste,
                CanPaste,
                false
                );
        }

        /// <summary>
        /// Base model - a reference to the MVVM concept of model as opposed to view model.
        /// </summary>
        public ConfigSectionBase BaseModel
        {
            get { return mBaseModel; }
        }

        /// <summary>
        /// Section's GUID.
        /// </summary>
        public assaySectionID Id
        {
            get { return BaseModel.Id; }
        }

        /// <summary>
        /// Section's type.
        /// </summary>
        public assaySectionType Type
        {
            get { return BaseModel.Type; }
        }

        //
        // Bindable properties start ###
        //

        #region DataChanged event

        /// <summary>
        /// Raised when some change occurs to the underlying data of the model.
        /// </summary>
        public event EventHandler<DataChangeEventArgs> DataChanged;

        /// <summary>
        /// Raises the <see cref="DataChanged" /> event.
        /// </summary>
        protected void RaiseDataChanged(bool dataChangedToReadOnly = false)
        {
            // The delegate is copied to a local so that a handler removed on another thread
            // between the null check and the call cannot cause a null invocation.
            EventHandler<DataChangeEventArgs> dataChanged = DataChanged;
            if (dataChanged == null)
            {
                return;
            }

            // The flag tells handlers whether the change switched the data to read-only. Callers
            // that pass nothing report false.
            dataChanged(this, new DataChangeEventArgs(dataChangedToReadOnly));
        }

        #endregion

        /// <summary>
        /// Determines whether the view model / assay section is active (visible and working) or not.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return mIsEnabled;
            }

            set
            {
                // Assigning the current value returns early, so neither PropertyChanged nor
                // StateChanged is raised for a no-op.
                if (mIsEnabled == value)
                {
                    return;
                }

                mIsEnabled = value;

                // PropertyChanged is raised before StateChanged, so StateChanged handlers that
                // read bindings see the new value already published.
                RaisePropertyChanged(() => IsEnabled);

                OnIsEnabledChanged();
            }
        }

        /// <summary>
        /// Determines whether the view model is active (visible and working) or not.
        /// </summary>
        public bool IsActivated
        {
            get { return mIsActive; }
            // Unlike the other setters this one has no equality check. Every assignment, even of
            // the same value, raises PropertyChanged and runs OnActivated or OnDeactivated again.
            set
            {
                mIsActive = value;

                RaisePropertyChanged(() => IsActivated);

                if (value)
                {
                    OnActivated();
                }
                else
                {
                    OnDeactivated();
                }

                // ShouldRender is updated last, so OnActivated and OnDeactivated still see the
                // previous render state. Setting IsActivated always overrides any value assigned
                // to ShouldRender directly.
                ShouldRender = value;
            }
        }

        /// <summary>
        /// Determines whether the associated view should be rendered.
        /// </summary>
        public bool ShouldRender
        {
            get { return mShouldRender; }
            set
            {
                mShouldRender = value;

                RaisePropertyChanged(() => ShouldRender);
            }
        }

        /// <summary>
        /// Gets/sets the custom name value.
        /// </summary>
        public string CustomName
        {
            get
            {
                return mCustomName;
            }

            protected set
            {
                // Ordinal string equality, so a name that differs only in case still raises
                // PropertyChanged.
                if (mCustomName == value)
                {
                    return;
                }

                mCustomName = value;

                RaisePropertyChanged(() => CustomName);
            }
        }

        public bool HasInstructions
        {
            // Both null and empty instructions count as no instructions. Any other string,
            // including whitespace only, counts as present.
            get { return !string.IsNullOrEmpty(BaseModel.Instructions); }
        }

        public string Instructions
        {
            get { return BaseModel.Instructions; }
        }

        #region Refreshed event


        /// <summary>
        /// Raised when the section has been refreshed.
        /// </summary>
        public event EventHandler<EventArgs> Refreshed;

        /// <summary>
        /// Raises the <see cref="Refreshed" /> event.
        /// </summary>
        protected void RaiseRefreshed()
        {
            // Copied to a local for the same null-check reason as DataChanged.
            EventHandler<EventArgs> refreshed = Refreshed;
            if (refreshed == null)
            {
                return;
            }

            refreshed(this, EventArgs.Empty);
        }

        #endregion

        #region StateChanged events
        /// <summary>
        /// Raised when the Enabled state value changes.
        /// </summary>
        public event EventHandler StateChanged;
        #endregion

        /// <summary>
        /// Raises the <see cref="StateChanged" /> event.
        /// </summary>
        private void OnIsEnabledChanged()
        {
            // Copied to a local for the same null-check reason as DataChanged. This is raised only
            // from the IsEnabled setter, after an actual change.
            EventHandler stateChanged = StateChanged;
            if (stateChanged == null)
            {
                return;
            }

            stateChanged(this, EventArgs.Empty);
        }

        //
        // Bindable properties end ###
        //


        #region Error summary support

        /// <summary>
        /// Gets/sets whether the view model contains errors (such as missing required fields).
        /// </summary>
        public virtual bool HasErrors
        {
            get { return mHasErrors; }

            set
            {
                // Assigning the current value raises nothing. Overrides that bypass this setter
                // also bypass the notification.
                if (mHasErrors == value)
                {
                    return;
                }

                mHasErrors = value;

                RaisePropertyChanged(() => HasErrors);
            }
        }

        /// <summary>
        /// Gets/sets the error summary (to use for example as a tooltip).
        /// </summary>
        public string ErrorSummary
        {
            get { return mErrorSummary; }

            set
            {
                // Setting null or an empty string counts as a change when the other was stored
                // before, and notifies.
                if (mErrorSummary == value)
                {
                    return;
                }

                mErrorSummary = value;

                RaisePropertyChanged(() => ErrorSummary);
            }
        }
        #endregion

        #region READONLY SUPPORT
        /// <summary>
        /// Gets whether the IsReadOnly property is set to True.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return mIsReadonly;
            }

            private set
            {
                // The notification fires only when ComputeReadOnly's result actually flips on a
                // permissions change.
                if (mIsReadonly == value)
                {
                    return;
                }

                mIsReadonly = value;

                RaisePropertyChanged(() => IsReadOnly);
            }
        }
        #endregion ReadonlySupport

        #region COPY/CUT/PASTE SUPPORT
        /// <summary>
        /// Gets whether the view model contains a plate preview (and hence should support copy and paste).
        /// </summary>
        public virtual bool ContainsPlatePreview
        {
            // Derived sections that show a plate preview override this to opt into copy and paste.
            get
            {
                // by default, we assume the derived viewmodels don't include the plate preview.
                return false;
            }
        }
        #endregion

        #region ICUT/COPY/PASTE SUPPORT

        /// <summary>
        /// Mvvm command to handle clipboard cut events
        /// </summary>
        public RelayCommand ClipboardCutCommand
        {
            get { return mClipboardCutCommand; }
        }

        /// <summary>
        /// Mvvm command to handle clipboard copy events
        /// </summary>
        public RelayCommand ClipboardCopyCommand
        {
            get { return mClipboardCopyCommand; }
        }

        /// <summary>
        /// Mvvm command to handle clipboard paste events
        /// </summary>
        public RelayCommand ClipboardPasteCommand
        {
            get { return mClipboardPasteCommand; }
        }

        /// <summary>
        /// Determines whether the view model can handle copy operations (in its current state).
        /// </summary>
        protected virtual bool CanCopy()
        {
            // by default we assume the derived viewmodels don't support copy operations.
            return false;
        }

        /// <summary>
        /// Called when the user triggers a copy operation.
        /// </summary>
        protected virtual void Copy()
        {
        }

        /// <summary>
        /// Determines whether the view model can handle paste operations (in its current state).
        /// </summary>
        protected virtual bool CanPaste()
        {
            // by default we assume the derived viewmodels don't support paste operations.
            return false;
        }

        /// <summary>
        /// Called when the user triggers a paste operation.
        /// </summary>
        protected virtual void Paste()
        {
        }

        /// <summary>
        /// Determines whether the view model can handle cut operations (in its current state).
        /// </summary>
        protected virtual bool CanCut()
        {
            // by default we assume the derived viewmodels don't support cut operations.
            // (cut operations are not that common).
            return false;
        }

        /// <summary>
        /// Called when the user triggers a cut operation.
        /// </summary>
        protected virtual void Cut()
        {
        }
        #endregion ICUT/COPY/PASTE SUPPORT

        #region default commands
        /// <summary>
        /// Holds a reference to the cut command.
        /// </summary>
        readonly RelayCommand mClipboardCutCommand;

        /// <summary>
        /// Holds a reference to the copy command.
        /// </summary>
        readonly RelayCommand mClipboardCopyCommand;

        /// <summary>
        /// Holds a reference to the paste command.
        /// </summary>
        readonly RelayCommand mClipboardPasteCommand;
        #endregion default commands

        /// <summary>
        /// This method checks to see if the current item should be read only, and if so sets the field.
        /// It also re-checks whenever a change occurs to permissions.
        /// </summary>
        public virtual void SubscribeToPermissions()
        {
            // The read-only state is computed once up front, because the handler below only fires
            // on later permission changes. Each call adds another handler, and nothing shown here
            // removes it.
            RefreshReadOnly();
            Permissions.PermissionsChanged += PermissionsChanged;
        }

        /// <summary>
        /// Acquires the script post execution synchronization token unless it has already been released.
        /// </summary>
        public async Task InitializeAsync()
        {
            // The flag is checked before and after the await. InitializeAsync keeps no token once
            // Refresh has run.
            if (!mDisposed)
            {
                IDisposable token = await ProgressNotification.RunAsync(true);
                if (mDisposed)
                {
                    if (token != null)
                    {
                        token.Dispose();
                    }
                }
                else
                {
                    mPostScriptSyncToken = token;
                }
            }
        }

        /// <summary>
        /// Releases the script post execution synchronization token.
        /// </summary>
        public void Refresh()
        {
            // The flag is set before anything else, so an InitializeAsync that starts after this
            // point no longer acquires a token. The flag is never reset, so a section that has
            // been refreshed once stays released for the rest of its life.
            mDisposed = true;
            if (mPostScriptSyncToken != null)
            {
                mPostScriptSyncToken.Dispose();
            }
            // The field never keeps the token that was just disposed, so a later Refresh disposes
            // whatever DisposableHolder.Value holds rather than the same token a second time.
            mPostScriptSyncToken = DisposableHolder.Value;
        }

        protected virtual void RefreshReadOnly()
        {
            // IsReadOnly has a private setter. This is the only path that changes it, and derived
            // classes steer it through ComputeReadOnly.
            IsReadOnly = ComputeReadOnly();
        }

        private void PermissionsChanged(object sender, EventArgs e)
        {
            RefreshReadOnly();
        }

        #region Empty virtual methods
        /// <summary>
        /// Should be overridden when the model shall return its readonly status.
        /// </summary>
        /// <returns>Default implementation returns false.</returns>
        protected virtual bool ComputeReadOnly()
        {
            // False by default, so sections are editable unless a derived class decides otherwise.
            return false;
        }

        /// <summary>
        /// Should be overridden when the model shall refresh itself after being activated.
        /// </summary>
        protected virtual void OnActivated()
        {
        }

        /// <summary>
        /// Should be overridden when the model shall refresh itself after being deactivated.
        /// </summary>
        protected virtual void OnDeactivated()
        {
        }
        #endregion Empty virtual methods

        /// <summary>
        /// Returns a human readable string representation of the object.
        /// </summary>
        /// <returns>A string that represents the current <see cref="System.Object">object</see>.</returns>
        public override string ToString()
        {
            // A null CustomName is treated as empty by string.Concat, so this never throws.
            return string.Concat("Assay config section: ", CustomName);
        }

        #region Dispose methods

        /// <summary>
        /// Performs resource release operations.
        /// </summary>
        /// <param name="disposing">
        /// Indicates whether the operation was requested explicitly by a co-operating object (<see langword="true"/>),
        /// or implicitly during a garbage collection (<see langword="false"/>).
        /// </param>
        protected virtual void ReleaseResources(bool disposing)
        {
        }

        /// <summary>
        /// Performs release of resources owned by the class.
        /// </summary>
        public void Dispose()
        {
            // Dispose calls the ReleaseResources hook and releases the synchronization token
            // through Refresh.
            Refresh();
            ReleaseResources(true);
        }
        #endregion
    }
}
