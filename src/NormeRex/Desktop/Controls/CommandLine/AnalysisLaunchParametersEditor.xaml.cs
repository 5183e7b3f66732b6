using System.Windows;
using System.Windows.Controls;

using App;
using NormeRex.Data;
using NormeRex.PlugIns;

namespace NormeRex.Desktop.Controls.CommandLine
{
    /// <summary>
    /// Represents a user control used in an application to assist users in specifying command-line launch parameters for this application.
    /// </summary>
    public partial class AnalysisLaunchParametersEditor : DiUserControl
    {
        /// <summary>
        /// Represents a View Model used in an application for editing analysis command-line launch parameters.
        /// </summary>
        private ParameterEditorHost _viewModel;

        /// <summary>
        /// When true, updating of the dependency property is suppressed.
        /// </summary>
        private bool _analysisLaunchParametersUpdateSuppressed;

        /// <summary>
        /// Initialises a new instance of this type.
        /// </summary>
        public AnalysisLaunchParametersEditor()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Identifies the <see cref="AnalysisLaunchParametersEditor.AnalysisLaunchParameters"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AnalysisLaunchParametersProperty = DependencyProperty.Register(
            name: "AnalysisLaunchParameters",
            propertyType: typeof(AnalysisLaunchParameters),
            ownerType: typeof(AnalysisLaunchParametersEditor),
            typeMetadata: new PropertyMetadata(propertyChangedCallback: AnalysisPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="AnalysisLaunchParametersEditor.CanEditProtocolPath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanEditProtocolPathProperty = DependencyProperty.Register(
            name: "CanEditProtocolPath",
            propertyType: typeof(bool),
            ownerType: typeof(AnalysisLaunchParametersEditor),
            typeMetadata: new PropertyMetadata(defaultValue: false));

        /// <summary>
        /// Identifies the <see cref="AnalysisLaunchParametersEditor.IsImportRawEditorVisible"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsImportRawEditorVisibleProperty = DependencyProperty.Register(
            name: "IsImportRawEditorVisible",
            propertyType: typeof(bool),
            ownerType: typeof(AnalysisLaunchParametersEditor),
            typeMetadata: new PropertyMetadata(defaultValue: false));

        /// <summary>
        /// Identifies the <see cref="AnalysisLaunchParametersEditor.Error"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ErrorProperty = DependencyProperty.Register(
            name: "Error",
            propertyType: typeof(string),
            ownerType: typeof(AnalysisLaunchParametersEditor),
            typeMetadata: new PropertyMetadata(defaultValue: string.Empty));

        private ParameterEditorHost ViewModel
        {
            get { return _viewModel; }
            set { _viewModel = value; }
        }

        /// <summary>
        /// Invoked when the <see cref="AnalysisLaunchParameters"/> dependency property changes.
        /// </summary>
        static private void AnalysisPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared, so the sender is checked before use.
            if (!(d is AnalysisLaunchParametersEditor control))
            {
                return;
            }
            control.UpdateView();
        }

        /// <summary>
        /// Gets or sets the <see cref="AnalysisLaunchParameters"/> specifying the command-line launch parameters of this plug-in as chosen by the user.
        /// </summary>
        public AnalysisLaunchParameters AnalysisLaunchParameters
        {
            get { return (AnalysisLaunchParameters)GetValue(AnalysisLaunchParametersProperty); }
            set { SetValue(AnalysisLaunchParametersProperty, value); }
        }

        /// <summary>
        /// Specifies whether this control allow users to browse for a protocol file.
        /// </summary>
        public bool CanEditProtocolPath
        {
            get { return (bool)GetValue(CanEditProtocolPathProperty); }
            set { SetValue(CanEditProtocolPathProperty, value); }
        }

        /// <summary>
        /// Specifies whether this control should show the import raw data editor.
        /// </summary>
        public bool IsImportRawEditorVisible
        {
            get { return (bool)GetValue(IsImportRawEditorVisibleProperty); }
            set { SetValue(IsImportRawEditorVisibleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        public string Error
        {
            get { return (string)GetValue(ErrorProperty); }
            set { SetValue(ErrorProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether updates on <see cref="AnalysisLaunchParameters"/> is suppressed.
        /// </summary>
        private bool AnalysisLaunchParametersUpdateSuppressed
        {
            get { return _analysisLaunchParametersUpdateSuppressed; }
            set { _analysisLaunchParametersUpdateSuppressed = value; }
        }

        /// <summary>
        /// General initialisation code for this class.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The property may be set before the template exists, so the view is also built here.
            this.UpdateView();
        }

        /// <summary>
        /// Attempts to refresh the view.
        /// </summary>
        private void UpdateView()
        {
            // The view is only built once a container and parameters both exist; while the control
            // itself is writing AnalysisLaunchParameters back, rebuilding is skipped so the editor
            // in use is not replaced under the user.
            if (this.AnalysisLaunchParametersUpdateSuppressed || this.Container is null || this.AnalysisLaunchParameters is null)
            {
                return;
            }

            // Unhook the previous host before replacing it, otherwise the discarded host would
            // keep this control alive and keep pushing stale updates.
            if (this.ViewModel != null)
            {
                this.ViewModel.VisibilityChanged -= this.OnViewModelParametersUpdated;
            }

            // A fresh host is built on every parameter change, so editor state not stored in the
            // parameters is lost each time the property is set from outside.
            this.ViewModel = new ParameterEditorHost(
                container: this.Container,
                launchParameters: this.AnalysisLaunchParameters,
                isDesigner: this.CanEditProtocolPath,
                isForBatch: this.IsImportRawEditorVisible);

            this.ViewModel.VisibilityChanged += this.OnViewModelParametersUpdated;
            this.ContentGrid.DataContext = this.ViewModel;
        }

        /// <summary>
        /// Invoked when parameters are updated in the view model.
        /// </summary>
        private void OnViewModelParametersUpdated()
        {
            // Suppression must be set before assigning AnalysisLaunchParameters, because that
            // assignment raises AnalysisPropertyChanged, which would otherwise rebuild the view
            // model from inside its own notification.
            this.AnalysisLaunchParametersUpdateSuppressed = true;
            this.Error = this.ViewModel.Error;

            // Round-tripping through the serializer hands the host a new instance rather than the
            // one the view model keeps editing, so a binding sees a changed value and later edits
            // do not alter what was already handed out.
            string serialisedEditorModel = ModelSerializer.SerializeToString(this.ViewModel.AnalysisLaunchParameters);
            this.AnalysisLaunchParameters = ModelSerializer.DeserializeString<AnalysisLaunchParameters>(serialisedEditorModel);

            // Cleared only after the assignment; if serialization throws, the flag stays set and
            // later outside changes no longer refresh the view.
            this.AnalysisLaunchParametersUpdateSuppressed = false;
        }
    }
}
