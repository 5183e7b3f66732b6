/*
 * Builds the first page of an import wizard, which lists the available import targets and lets the
 * user pick one. Targets are ordered by descending priority, and each target is wrapped in a
 * TargetViewModel that loads any saved `.import.xml` configuration from the opened protocol. Each
 * view model's Changed event and the list's SelectionChanged event feed one handler. That handler
 * enables Finish only while the selected target is marked for configuration removal. Next copies
 * the selection into the shared wizard Context and moves to ImportFilesStep. Finish deletes the
 * saved configuration file, reports the package as edited and closes the wizard.
 */
using NormeRex;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.DataImport;
using NormeRex.Macro;
using NormeRex.Macro.Desktop;
using NormeRex.Macro.Desktop.Utility;
using NormeRex.PlugIns;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ImportWizard
{
    internal class ImportPageStep : ImportIntegrityStepViewModel
    {
        /// <summary>
        /// Holds the boxed target entries shown on the page; the finalizer detaches the handlers
        /// that the constructor and GenerateTargetViewModel attached through this list.
        /// </summary>
        private ObservableList<TargetViewModel> _targets;

        public ImportPageStep(IDependencyContainer diContainer)
            : base(diContainer)
        {
            // Instantiate the collection before registering any event handlers
            _targets = new ObservableList<TargetViewModel>(GenerateTargetViewModels());

            _targets.SelectionChanged += OnTargetsCollectionChanged;

            // Runs after SelectionChanged is hooked, so the initial selection already goes through
            // OnTargetsCollectionChanged and sets the Finish state.
            SelectTarget();

            IsBackButtonAvailable = false;
            IsNextButtonAvailable = true;
            IsCancelButtonAvailable = false;
            // Finish starts unavailable and is only enabled later by OnTargetsPropertyChanged,
            // when the selected target has ShouldRemoveConfiguration set.
            IsFinishButtonAvailable = false;

            FinishCommand = new RelayCommand(OnUseExistingConfiguration, false);
        }

        public bool IsTargetNotificationsAvailable
        {
            get { return Package.IsOpenedAsProtocol; }
        }

        public ObservableList<TargetViewModel> Targets
        {
            get { return _targets; }
            set
            {
                _targets = value;
                RaisePropertyChanged(() => Targets);
            }
        }

        private void SelectTarget()
        {
            // With no targets there is nothing to select, and the early return also keeps First()
            // below from throwing on an empty list.
            if (!Targets.Any())
            {
                return;
            }

            // Reselects the target already stored in Context, for example when the page is shown
            // again; otherwise the highest-priority entry is chosen, because the list is built in
            // descending priority.
            var target = Targets.FirstOrDefault(vm => vm.TargetObject.Target == Context.Target)
                ?? Targets.First();

            if (target != null)
            {
                target.IsSelected = true;
            }
        }

        /// <summary>
        /// Detaches the handlers attached in the constructor and in GenerateTargetViewModel,
        /// walking the top-level entries' TargetObject.
        /// </summary>
        ~ImportPageStep()
        {
            if (_targets != null)
            {
                foreach (var vm in _targets)
                {
                    vm.TargetObject.Changed -= OnTargetsPropertyChanged;
                }

                _targets.SelectionChanged -= OnTargetsCollectionChanged;
            }
        }

        private void OnTargetsCollectionChanged(object sender, CollectionChangedArgs<TargetViewModel> eventArgs)
        {
            // Treats a new selection like a property change of the newly selected view model, so
            // the Finish state follows the current selection.
            OnTargetsPropertyChanged(eventArgs.NewSelection, EventArgs.Empty);
        }

        /// <summary>
        /// Runs lazily: the view models, and their Changed subscriptions, are only created when the
        /// ObservableList constructor enumerates this sequence.
        /// </summary>
        private IEnumerable<Box<TargetViewModel>> GenerateTargetViewModels()
        {
            var targets = GetOrderedImportTargets();

            foreach (var target in targets)
            {
                var subMethodTargets = target as IImportTargetCollection;

                if (subMethodTargets != null)
                {
                    // A target collection with no inner targets produces no entry at all, so empty
                    // groups never appear on the page.
                    if (subMethodTargets.Targets.Any())
                    {
                        yield return new BoxGroup<TargetViewModel> { Description = target.ImportTargetName, InnerTargets = subMethodTargets.Targets.Select(GenerateTargetViewModel).ToList() };
                    }
                }
                else
                {
                    yield return new Box<TargetViewModel> { Description = target.ImportTargetName, TargetObject = GenerateTargetViewModel(target) };
                }
            }
        }

        private IEnumerable<IImportTarget> GetOrderedImportTargets()
        {
            return DataHub.GetImportTargets().OrderByDescending(it => it.Priority);
        }

        private TargetViewModel GenerateTargetViewModel(IImportTarget target)
        {
            var configFilePath = GenerateImportPredefinedSettingsPath(target);

            var viewModel = new TargetViewModel(TargetPathManager, MacroSource, target, configFilePath);

            viewModel.Changed += OnTargetsPropertyChanged;

            return viewModel;
        }

        /// <summary>
        /// Builds the expected file name from the target name, for example "Sales" gives
        /// "Sales.import.xml". It then matches that name against the file-name part of each
        /// protocol import path, ignoring case, so ".../SALES.import.xml" matches too. It returns
        /// null when no file matches.
        /// </summary>
        private string GenerateImportPredefinedSettingsPath(IImportTarget target)
        {
            var importFileName = target.ImportTargetName + ".import.xml";

            // look for the import.xml file
            return Package.Protocol.ImportFilePaths.FirstOrDefault(
                path => StringComparer.OrdinalIgnoreCase.Equals(Path.GetFileName(path), importFileName));
        }

        private void OnTargetsPropertyChanged(object sender, EventArgs eventArgs)
        {
            var viewModel = (TargetViewModel) sender;

            // Changes on unselected targets are ignored, so only the current selection decides
            // whether Finish is offered.
            if (viewModel == _targets.GetSelected())
            {
                IsFinishButtonAvailable = viewModel.ShouldRemoveConfiguration;
            }
        }

        protected override void DoMoveNext()
        {
            var selectedTargetViewModel = _targets.GetSelected();

            Context.Target = selectedTargetViewModel.Target;
            // The existing configuration is kept only when one was loaded and the user has not
            // marked it for removal.
            Context.KeepExistingConfiguration = selectedTargetViewModel.IsConfigured && !selectedTargetViewModel.ShouldRemoveConfiguration;
            Context.PredefinedImportSettings = selectedTargetViewModel.PredefinedImportConfiguration;

            RaiseNavigatingTo(Container.Resolve<ImportFilesStep>());
        }

        private void OnUseExistingConfiguration()
        {
            var selectedTargetViewModel = _targets.GetSelected();

            // This path can be null when the protocol had no matching import file; File.Exists
            // returns false for null, so nothing is deleted in that case.
            var configurationFileName = selectedTargetViewModel.ConfigFilePath;

            // if there is any configuration set that the user wants to remove, then process it
            if (File.Exists(configurationFileName))
            {
                Package.DeleteProtocolContent(configurationFileName);
            }

            // Raise a packege version channge in order to notify that the protocol has been modified
            DataHub.RaisePackageEdited(false, false, true);

            RaiseClosing(true);
        }

        public class TargetViewModel : ViewModelBase
        {
            /// <summary>
            /// Starts as empty rather than null, so DisplayName is an empty string for targets that
            /// are not ISelectableImportTarget.
            /// </summary>
            private readonly string _filterableDisplayName = string.Empty;
            private readonly TargetPathManager _targetPathManager;
            private readonly IRootMacroSource _macroSource;
            private readonly IImportTarget _target;
            private readonly string _configFilePath;
            private readonly bool _isConfigured;
            private readonly string _configurationDescription;
            private readonly Import _predefinedImportConfiguration;
            private bool _shouldRemoveConfiguration;

            public TargetViewModel(TargetPathManager targetPathManager, IRootMacroSource macroSource, IImportTarget target, string configFilePath)
            {
                var selectableTarget = target as ISelectableImportTarget;

                if (selectableTarget != null)
                {
                    // Set before the configuration is read below, because building the description
                    // uses DisplayName.
                    _filterableDisplayName = selectableTarget.ElementName;
                }

                _targetPathManager = targetPathManager ?? throw new ArgumentNullException(nameof(targetPathManager));
                _macroSource = macroSource ?? throw new ArgumentNullException(nameof(macroSource));
                _target = target;
                _configFilePath = configFilePath;

                // A missing file, or one that deserializes without Data, leaves the target
                // unconfigured. In that case the description and predefined configuration stay
                // null.
                if (File.Exists(configFilePath))
                {
                    var import = ModelSerializer.DeserializeFile<Import>(configFilePath);

                    if (import?.Data != null)
                    {
                        _isConfigured = true;

                        var origin = GenerateDataOriginDescription(import);

                        // Falls back to the target's import name when there is no element name,
                        // for example an empty DisplayName with target "Sales" gives "...import
                        // Sales data automatically."
                        var targetDisplayName = string.IsNullOrEmpty(DisplayName) ? target.ImportTargetName : DisplayName;

                        _configurationDescription = "This protocol is already configured to import " + targetDisplayName + " data automatically.\n"
                                                    + targetDisplayName + " data will be imported from " + origin + ".";

                        _predefinedImportConfiguration = import;
                    }
                }
            }

            private TargetPathManager TargetPathManager
            {
                get { return _targetPathManager; }
            }

            private IRootMacroSource MacroSource
            {
                get { return _macroSource; }
            }

            public IImportTarget Target
            {
                get { return _target; }
            }

            public string ConfigFilePath
            {
                get { return _configFilePath; }
            }

            public bool IsConfigured
            {
                get { return _isConfigured; }
            }

            public string ConfigurationDescription
            {
                get { return _configurationDescription; }
            }

            public Import PredefinedImportConfiguration
            {
                get { return _predefinedImportConfiguration; }
            }

            public string DisplayName
            {
                get { return _filterableDisplayName; }
            }

            public bool ShouldRemoveConfiguration
            {
                get { return _shouldRemoveConfiguration; }
                set
                {
                    // Raising only on an actual change prevents redundant notifications, which
                    // would re-run the parent step's Finish check.
                    if (_shouldRemoveConfiguration != value)
                    {
                        _shouldRemoveConfiguration = value;
                        RaisePropertyChanged(() => ShouldRemoveConfiguration);

                        // Besides the WPF binding notification, the plain Changed event lets the
                        // owning step react without listening to PropertyChanged.
                        RaiseChanged();
                    }
                }
            }

            private string GenerateDataOriginDescription(Import import)
            {
                // Turns the saved origin into the phrase that ends the description sentence.
                // Origins not listed give an empty string.
                switch (import.Data.Origin)
                {
                    case ImportDataOrigin.FullPath:
                        return import.Data.Path;

                    case ImportDataOrigin.FileName:
                        return "the newest file in the " + import.Data.Path;

                    case ImportDataOrigin.DialogSelected:
                        return "the file specified by the user when the protocol is launched";

                    case ImportDataOrigin.NamingPattern:
                        return GenerateDynamicPathOrigin(import.Data);

                    default:
                        return string.Empty;
                }
            }


            private string GenerateDynamicPathOrigin(ImportData importSettings)
            {
                var resolvedFilePath = GenerateResolvedFilePath(importSettings);

                // Shows the stored pattern followed by its current resolution, for example Folder
                // "C:\Out" and FileName "r.csv" are combined into "C:\Out\r.csv" inside the
                // parentheses.
                return "the dynamically specified file " + importSettings.Path + " (" + Path.Combine(resolvedFilePath.Folder, resolvedFilePath.FileName) + ")";
            }

            private FilePath GenerateResolvedFilePath(ImportData importSettings)
            {
                string folder, fileName;
                // Splits the stored pattern into folder and file-name parts, which are then
                // resolved with the macros of the results-export context.
                var isDynamic = Paths.ParseDynamicPath(importSettings.Path, out folder, out fileName);

                var resolvedFilePath = _targetPathManager
                    .GenerateCleanFilePath(new FilePath() { FileName = fileName, Folder = folder }, MacroSource.GetMacros(KnownMacroContexts.ResultsPathExport));

                return resolvedFilePath;
            }

            public event EventHandler Changed;

            private void RaiseChanged()
            {
                // Copying the delegate to a local first means a subscriber removed between the
                // null check and the call cannot cause a null invocation.
                var handler = Changed;

                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }
    }
}
