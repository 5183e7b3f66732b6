/*
 * Builds the import wizard's last step, which sets up automatic import by folder polling and then,
 * if asked, also saves the data just imported. The constructor reads the action descriptions from
 * the configuration source and resolves the external configurable process. Finish runs OnFinish,
 * then ApplyConfiguration, then ConfigureImport, and after that, if IsImportNow is set, it saves
 * the import result. It then stores a serialized Import description in the package through
 * CreateFutureImport and AddFutureImportToPackage. If folder-poll setup fails, the user can go on
 * or cancel through a message box; if a save fails, the wizard moves to a failure step.
 */
namespace ImportWizard
{
    using GalaSoft.MvvmLight.CommandWpf;
    using NormeRex.Analysis.Expressions;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop;
    using NormeRex.Desktop.Analysis;
    using NormeRex.Desktop.Analysis.ViewModels;
    using NormeRex.Desktop.Controls;
    using NormeRex.Desktop.Dialogs;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.External;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Documents;

    internal class FolderPollImportStep :
        ImportIntegrityStepViewModel
    {
        private readonly FolderPollConfigurationSource _configurationSource;
        private RelayCommand _openFolderCommand;
        private readonly List<string> _actionsDescriptions;
        private string _configurationError;
        private bool _isConfigurationFailed;
        private bool _isInitializationFailed;
        private string _initializationError;
        private bool _isOpenFPollManager;
        private bool _isImportNow;
        private string _importFilename;
        private readonly IConfigurableProcess _importPlugin;

        public FolderPollImportStep(
            IDependencyContainer container,
            FolderPollConfigurationSource configurationSource)
            : base(container)
        {
            _configurationSource = configurationSource ?? throw new ArgumentNullException( nameof( configurationSource ) );

            // The descriptions are copied into a new list once, so Actions keeps the set read at
            // construction even if the source would later return other entries.
            _actionsDescriptions = new List<string>( _configurationSource.GetActionsDescriptions() );

            IsBackButtonAvailable = true;
            IsFinishButtonAvailable = false;
            IsCancelButtonAvailable = false;

            // In MvvmLight the second argument is keepTargetAlive, so the command holds only a
            // weak reference to this step's OpenFolder method.
            OpenFolderCommand = new RelayCommand( OpenFolder, false );

            _importPlugin = container.Resolve<IConfigurableProcess>();

            // Nothing earlier in this constructor sets the failure flag, so this replaces the
            // false from the line above with true and Finish starts enabled.
            IsFinishButtonAvailable = !IsInitializationFailed;
            FinishCommand = new RelayCommand( OnFinish, false );

            ImportFilename = Context.FileSelection.GetFirstOrSingle().Name;
            IsImportNow = true;
        }

        /// <summary>
        /// The getter calls an iterator, so each read builds new Run, Bold and Hyperlink objects
        /// rather than reusing earlier ones.
        /// </summary>
        public IEnumerable<Inline> SummaryContent => GetSummaryContent();

        public RelayCommand OpenFolderCommand
        {
            get => _openFolderCommand;
            set => _openFolderCommand = value;
        }

        public IEnumerable<string> Actions => _actionsDescriptions;

        public string ConfigurationError
        {
            get => _configurationError;
            set
            {
                _configurationError = value;

                RaisePropertyChanged( () => ConfigurationError );
            }
        }

        /// <summary>
        /// ConfigurationError is raised here as well because ConfigureImport writes the error field
        /// directly. Setting this flag is what makes bindings read the new message.
        /// </summary>
        public bool IsConfigurationFailed
        {
            get => _isConfigurationFailed;
            set
            {
                _isConfigurationFailed = value;

                RaisePropertyChanged( () => IsConfigurationFailed );
                RaisePropertyChanged( () => ConfigurationError );
            }
        }

        /// <summary>
        /// Raises InitializationError too, so a view that shows the message only on failure picks
        /// it up when the flag changes.
        /// </summary>
        public bool IsInitializationFailed
        {
            get => _isInitializationFailed;
            set
            {
                _isInitializationFailed = value;

                RaisePropertyChanged( () => IsInitializationFailed );
                RaisePropertyChanged( () => InitializationError );
            }
        }

        public string InitializationError
        {
            get => _initializationError;
            set
            {
                _initializationError = value;

                RaisePropertyChanged( () => InitializationError );
            }
        }

        public bool IsOpenFPollManager
        {
            get => _isOpenFPollManager;
            set
            {
                _isOpenFPollManager = value;

                RaisePropertyChanged( () => IsOpenFPollManager );
            }
        }

        public bool IsImportNow
        {
            get => _isImportNow;
            set
            {
                _isImportNow = value;

                RaisePropertyChanged( () => IsImportNow );
            }
        }

        /// <summary>
        /// The setter raises no change notification; the value is assigned once, from the first
        /// selected file, in the constructor.
        /// </summary>
        public string ImportFilename
        {
            get => _importFilename;
            set => _importFilename = value;
        }

        private IConfigurableProcess ImportPlugin => _importPlugin;

        /// <summary>
        /// Builds one sentence from the source's file filter, its folder and the protocol name. The
        /// folder is a hyperlink that runs OpenFolderCommand.
        /// </summary>
        private IEnumerable<Inline> GetSummaryContent()
        {
            yield return new Run( "When a new " );
            yield return new Bold( new Run( _configurationSource.Folder.Filter ) );
            yield return new Run( " measurement file is detected in " );
            yield return new Hyperlink( new Run( _configurationSource.Folder.FolderPath ) )
            {
                Command = OpenFolderCommand
            };
            yield return new Run( " the " );
            yield return new Bold( new Run( Package.ProtocolName ) );
            yield return new Run( " is launched, following this:" );
        }

        private void OpenFolder()
        {
            try
            {
                // The returned process is not used. A failure is only logged and is not shown to
                // the user.
                var process = Process.Start( new ProcessStartInfo( _configurationSource.Folder.FolderPath ) );
            }
            catch( Exception ex )
            {
                Log.Error( "Failed to open selected polling folder in future import configuration.", ex );
            }
        }

        /// <summary>
        /// The progress flag is set only while the configuration and saves are awaited. On false
        /// the step stays open; a failed save has already moved to the failure step.
        /// </summary>
        private async void OnFinish()
        {
            IsRequestedProgress = true;

            bool isSaved = await ApplyConfiguration();

            IsRequestedProgress = false;

            if( !isSaved )
                return;

            // Every successful path closes with true. Only when importing now with
            // PerformCalculation set do the closing args also carry the calculation flag.
            if( IsImportNow )
            {
                if( Context.PerformCalculation )
                {
                    RaiseClosing(new ImportWizardClosingEventArgs( true, Context.PerformCalculation ) );
                }
                else
                {
                    RaiseClosing( true );
                }
            }
            else
            {
                RaiseClosing( true );
            }
        }

        private async Task<bool> ApplyConfiguration()
        {
            // Is false either when initialization failed or when the external process reports an
            // invalid configuration.
            bool isConfigured = await ConfigureImport();

            Log.Debug( "Configuration finished." );

            if( !isConfigured )
            {
                IsConfigurationFailed = true;

                // OK goes on to save without the folder-poll setup; Cancel returns false, so
                // OnFinish leaves the wizard open.
                if(
                    MessageBoxManager.Show(
                        "Failed to apply configuration for Folder Poll application. Press \"OK\" to import data without applying Folder Poll configuration.", "Import Wizard",
                        MessageBoxButton.OKCancel,
                        MessageBoxImage.Hand,
                        null ) == MessageBoxResult.Cancel )
                {
                    return false;
                }
            }

            // With IsImportNow off, the current result is not saved and only the future import
            // description is stored.
            if( !IsImportNow )
                return SaveFutureImportConfiguration();

            try
            {
                // These steps run in order inside one try block. Any exception skips the rest,
                // including SaveFutureImportConfiguration, and moves to the failure step with the
                // exception text after the message.
                Context.SaveImportConfiguration( null, null );

                Log.Debug( "Applying imported data..." );

                ResultSaver.SaveImportResult( Context.Target, Context.Result );

                ImportNotifications.HandleImportSummary( Context.CreateImportSummary() );

                DataHub.RaisePackageEdited( false, false, true );
            }
            catch( Exception ex )
            {
                var message = "Failed to save the imported data.\r\n";
                Log.Error( message, ex );

                RaiseNavigatingTo( StepFactory.CreateFailure( new ErrorDetails( string.Concat( message, ex.Message ) ) ) );
                return false;
            }

            return SaveFutureImportConfiguration();
        }
        
        /// <summary>
        /// An error from building, serializing or storing the description is logged and shown
        /// through the failure step, and false stops OnFinish from closing.
        /// </summary>
        private bool SaveFutureImportConfiguration()
        {
            try
            {
                Log.Debug( "Saving future import configuration..." );

                var result = CreateFutureImport();
                AddFutureImportToPackage( result );

                return true;
            }
            catch( Exception ex )
            {
                var message = "A configuration error occurred while saving the future import configuration.\r\n";
                Log.Error( message, ex );

                RaiseNavigatingTo( StepFactory.CreateFailure( new ErrorDetails( string.Concat( message, ex.Message ) ) ) );
                return false;
            }
        }

        /// <summary>
        /// Every import starts with the method and its description. The switch copies only the
        /// fields that method needs: for example Script gets ScriptFilePath, while Cells gets the
        /// cell range, references and parse settings. Any other method keeps just the method and
        /// description.
        /// </summary>
        private Import CreateFutureImport()
        {
            var future =
                new Import
                {
                    Description = Context.Result.ImportedMethodDescription,
                    Method = Context.Result.ImportedMethod
                };

            switch( Context.Result.ImportedMethod )
            {
                case ImportMethod.Custom:

                    future.Implementation = Context.Result.ImportedMethodImplementation;

                    break;

                case ImportMethod.MIS:
                case ImportMethod.Script:

                    future.ScriptFilePath = Context.Result.ScriptFilePath;

                    break;

                case ImportMethod.Cells:
                case ImportMethod.ParseCells:

                    future.CellsReference = Context.CellsRange;
                    future.CellsReferences = Context.CellsReferences;
                    future.ParseSettings = Context.ParseSettings;

                    break;
            }

            return future;
        }

        private void AddFutureImportToPackage( Import future )
        {
            // For a target named "Line1" the stored name is "Line1.import.xml", so the name comes
            // only from the target name.
            var name = Context.Target.ImportTargetName + ".import.xml";
            var content = ModelSerializer.SerializeToString( future );
            Package.AddOrUpdateProtocolContent( name, content );
        }
        
        private async Task<bool> ConfigureImport()
        {
            // Returns before the external process is called, so a step that failed initialization
            // never sends a configuration.
            if( IsInitializationFailed )
                return false;

            var configuration = GetProcessConfiguration();

            // IsOpenFPollManager is passed straight to the process together with the configuration
            // built from the package's original protocol path.
            var response = await ImportPlugin.Configure( configuration, IsOpenFPollManager );

            // Written to the field without notification; a valid response clears any earlier
            // message silently, and the caller sets IsConfigurationFailed only on failure.
            _configurationError = response.IsValid ? null : response.ErrorMessage;

            return _configurationError == null;
        }

        private IProcessConfiguration GetProcessConfiguration() => _configurationSource.GetConfiguration( Package.OriginalProtocolPath );
    }
}
