/*
 * Lets the user choose between a microplate layout (a preset or a custom width and height) and a
 * rack layout (a count of samples per rack), then writes that choice into the shared Context and
 * picks the next wizard step. The constructor builds the presets from settings, adds a custom
 * entry at the end, preselects one entry and decides whether rack mode is offered. On Next, the
 * samples rule can block only in rack mode, because HasErrors reports no errors for microplates.
 * The dimensions are applied before navigation, and moving back clears them again.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.ProtocolWizard;
using NormeRex.Desktop.ProtocolWizard.ViewModels;
using NormeRex.PlugIns;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Validation;

namespace ImportWizard
{
    internal class RackDimensionsViewModel : ImportWizardStepBase
    {
        /// <summary>
        /// Presets sorted by ascending area, followed by the custom entry as the last item. The UI
        /// selects from this list by index through SelectedLayoutDimensionsIndex.
        /// </summary>
        private readonly ObservableCollection<LayoutDimensionsDescription> _layoutDimensions = new ObservableCollection<LayoutDimensionsDescription>();
        /// <summary>
        /// Marker entry matched by reference. When it is selected, IsCustomDimensionsSelected
        /// becomes true and CustomWidth and CustomHeight are used instead of this entry's own size.
        /// </summary>
        private readonly LayoutDimensionsDescription _customDimensions;

        private LayoutDimensionsDescription _selectedLayoutDimensions;

        private bool _isCustomDimensionsSelected;

        private bool _isRackFeatureAvailable;

        private bool _isMicroplateSelected;

        /// <summary>
        /// Kept as text so the validation rule can reject input that is not a number. It is parsed
        /// only in ApplyRackDimensions, after validation has passed.
        /// </summary>
        private string _numberOfSamplesPerRack = "10";

        /// <summary>
        /// Custom sizes start at 1 and are read only when the custom entry is selected in
        /// microplate mode.
        /// </summary>
        private int _customWidth = 1;

        private int _customHeight = 1;

        private RelayCommand _openHelpForRacks;
        /// <summary>
        /// Creates a new <see cref="RackDimensionsViewModel" /> instance.
        /// </summary>
        /// <param name="container">
        /// The dependency container.
        /// </param>
        public RackDimensionsViewModel(IDependencyContainer container)
            : base(container)
        {
            // With a disposed container the step stays empty: no presets, no selection and no help
            // command.
            if (base.IsContainerDisposed)
            {
                return;
            }
            base.IsBackButtonAvailable = true;
            base.IsNextButtonAvailable = true;
            // Sorted by Height * Width, so a 6x4 preset (24) comes before 12x8 (96). If Settings
            // is null there are no presets, and the list holds only the custom entry.
            foreach (var item in Context.Settings?.LayoutDimensions.OrderBy((ProtocolWizardSettingsDimension dimension) => dimension.Height * dimension.Width) ?? Enumerable.Empty<ProtocolWizardSettingsDimension>())
            {
                _layoutDimensions.Add(new LayoutDimensionsDescription(item.Width, item.Height));
            }
            _customDimensions = new LayoutDimensionsDescription();
            _layoutDimensions.Add(_customDimensions);
            // Prefers the preset 12 wide and 8 high. Otherwise it takes the first entry, which is
            // the custom entry when no presets exist.
            SelectedLayoutDimensions = ((_layoutDimensions.FirstOrDefault((LayoutDimensionsDescription description) => description.Width == 12 && description.Height == 8)) ?? _layoutDimensions.FirstOrDefault());
            // Rack mode is offered only when the licence has the rack feature, plex containers are
            // off and at most one file is selected. A null FileSelection counts as zero files.
            IsRackFeatureAvailable = (LicenseValidator.HasFeature(Features.RackLayouts) && !Context.Builder.UsePlexContainers && (Context.FileSelection?.EnumerateFiles().Count() ?? 0) <= 1);
            if (IsRackFeatureAvailable)
            {
                // When racks are available, the step starts in rack mode unless the settings
                // explicitly specify the Microplate container type.
                IsMicroplateSelected = (Context.Settings?.ContainerTypeSpecified ?? false) && Context.Settings?.ContainerType == ContainerType.Microplate;
            }
            else
            {
                // Without the rack feature, microplate is the only possible mode.
                IsMicroplateSelected = true;
            }
            OpenHelpForRacks = new RelayCommand(ShowRackHelp);
            SetupValidationRules();
        }

        /// <summary>
        /// Gets the preconfigured layout dimensions.
        /// </summary>
        /// <value>
        /// The preconfigured layout dimensions.
        /// </value>
        public global::System.Collections.Generic.IEnumerable<LayoutDimensionsDescription> PreconfiguredLayoutDimensions
        {
            get
            {
                return _layoutDimensions;
            }
        }

        /// <summary>
        /// Gets the selected layout dimensions.
        /// </summary>
        /// <value>
        /// The selected layout dimensions.
        /// </value>
        public LayoutDimensionsDescription SelectedLayoutDimensions
        {
            get
            {
                return _selectedLayoutDimensions;
            }
            private set
            {
                // Compares by reference, so selecting the same instance again raises no
                // notifications.
                if (_selectedLayoutDimensions == value)
                {
                    return;
                }
                _selectedLayoutDimensions = value;
                RaisePropertyChanged(() => SelectedLayoutDimensions);
                // The index is derived from the selection, so it is notified too. Custom mode is
                // then recomputed from whether the new value is the marker entry.
                RaisePropertyChanged(() => SelectedLayoutDimensionsIndex);
                IsCustomDimensionsSelected = (value == _customDimensions);
            }
        }

        /// <summary>
        /// Gets or sets the index of the selected layout dimensions.
        /// </summary>
        /// <value>
        /// The index of the selected layout dimensions.
        /// </value>
        public int SelectedLayoutDimensionsIndex
        {
            get
            {
                // Returns -1 when nothing is selected or the selection is not in the list.
                return _layoutDimensions.IndexOf(SelectedLayoutDimensions);
            }
            set
            {
                // Out-of-range values, such as -1 from a list control that was cleared, are
                // ignored and the previous selection is kept.
                if (value > -1 && value < _layoutDimensions.Count)
                {
                    SelectedLayoutDimensions = _layoutDimensions[value];
                }
            }
        }

        /// <summary>
        /// Gets a flag indicating whether [is custom dimensions selected].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is custom dimensions selected]; otherwise, <c>false</c>.
        /// </value>
        public bool IsCustomDimensionsSelected
        {
            get
            {
                return _isCustomDimensionsSelected;
            }
            private set
            {
                if (_isCustomDimensionsSelected != value)
                {
                    _isCustomDimensionsSelected = value;
                    RaisePropertyChanged(() => IsCustomDimensionsSelected);
                }
            }
        }

        /// <summary>
        /// Gets a flag indicating whether the rack feature is available.
        /// </summary>
        /// <value>
        /// <c>true</c> if the rack feature is available; otherwise, <c>false</c>.
        /// </value>
        public bool IsRackFeatureAvailable
        {
            get
            {
                return _isRackFeatureAvailable;
            }
            private set
            {
                if (_isRackFeatureAvailable != value)
                {
                    _isRackFeatureAvailable = value;
                    RaisePropertyChanged(() => IsRackFeatureAvailable);
                }
            }
        }

        /// <summary>
        /// Gets or sets the is microplate selected.
        /// </summary>
        /// <value>
        /// The is microplate selected.
        /// </value>
        public bool IsMicroplateSelected
        {
            get
            {
                return _isMicroplateSelected;
            }
            set
            {
                if (_isMicroplateSelected != value)
                {
                    _isMicroplateSelected = value;
                    RaisePropertyChanged(() => IsMicroplateSelected);
                    // HasErrors depends on the mode, so the UI is told to check it again.
                    RaisePropertyChanged(() => HasErrors);
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of samples per rack.
        /// </summary>
        /// <value>
        /// The number of samples per rack.
        /// </value>
        public string NumberOfSamplesPerRack
        {
            get
            {
                return _numberOfSamplesPerRack;
            }
            set
            {
                // There is no equality check, so every assignment raises both notifications and
                // HasErrors is checked again against the new text.
                _numberOfSamplesPerRack = value;
                RaisePropertyChanged(() => NumberOfSamplesPerRack);
                RaisePropertyChanged(() => HasErrors);
            }
        }

        /// <summary>
        /// Gets or sets the width of the custom.
        /// </summary>
        /// <value>
        /// The width of the custom.
        /// </value>
        public int CustomWidth
        {
            get
            {
                return _customWidth;
            }
            set
            {
                if (_customWidth != value)
                {
                    _customWidth = value;
                    RaisePropertyChanged(() => CustomWidth);
                }
            }
        }

        /// <summary>
        /// Gets or sets the height of the custom.
        /// </summary>
        /// <value>
        /// The height of the custom.
        /// </value>
        public int CustomHeight
        {
            get
            {
                return _customHeight;
            }
            set
            {
                Set(ref _customHeight, value, "CustomHeight");
            }
        }

        /// <summary>
        /// Gets a flag indicating whether [ display import settings].
        /// </summary>
        /// <value>
        /// <c>true</c> if [ display import settings]; otherwise, <c>false</c>.
        /// </value>
        public bool DisplayImportSettings
        {
            get
            {
                // Import settings show only while an import is pending and it is not a fallback
                // import.
                if (Context.IsImportPending)
                {
                    return !Context.IsFallbackImport;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets or sets the command that opens the help for racks.
        /// </summary>
        /// <value>
        /// The command that opens the help for racks.
        /// </value>
        public RelayCommand OpenHelpForRacks
        {
            get
            {
                return _openHelpForRacks;
            }
            set
            {
                _openHelpForRacks = value;
            }
        }

        private void ShowRackHelp()
        {
            ContextHelp.ShowTopic("C_Desktop\\D2_Rack_Editor\\Racks.htm", OwnerWindowHolder.OwnerWindow);
        }

        /// <summary>
        /// Order matters: validate, then write the dimensions to Context, then navigate, so the
        /// next step already sees the final width, height and rack flag.
        /// </summary>
        protected override void DoMoveNext()
        {
            if (!ValidateInput())
            {
                return;
            }
            ApplyDimensions();
            RaiseNavigatingTo(GetNextStep());
        }

        private void ApplyDimensions()
        {
            if (IsMicroplateSelected)
            {
                ApplyMicroplateDimensions();
                return;
            }
            ApplyRackDimensions();
        }

        private void ApplyMicroplateDimensions()
        {
            // With a preset such as 12x8, Width becomes 12 and Height becomes 8. With the custom
            // entry, CustomWidth and CustomHeight are used instead.
            Context.Width = ((!IsCustomDimensionsSelected) ? SelectedLayoutDimensions.Width : CustomWidth);
            Context.Height = (IsCustomDimensionsSelected ? CustomHeight : SelectedLayoutDimensions.Height);
            Context.Builder.IsRack = false;
            if (IsCustomDimensionsSelected)
            {
                // Adds the custom size to the settings' LayoutDimensions array with Union. Union
                // leaves out items that are equal under the element type's default equality.
                Context.Settings.LayoutDimensions = Context.Settings.LayoutDimensions.Union(new ProtocolWizardSettingsDimension[1]
                {
                    new ProtocolWizardSettingsDimension
                    {
                        Height = CustomHeight,
                        Width = CustomWidth
                    }
                }).ToArray();
            }
        }

        private void ApplyRackDimensions()
        {
            // A rack is stored as a single row: input "24" gives Width 24 and Height 1. The parse
            // depends on DoMoveNext having validated the text as 1 to 100 first.
            Context.Width = int.Parse(NumberOfSamplesPerRack);
            Context.Height = 1;
            Context.Builder.IsRack = true;
        }

        /// <summary>
        /// A pending import that is neither Excel nor fallback goes to a progress step running
        /// RunImport. Excel and fallback imports go to the import step, and with no import pending
        /// the wizard moves on to sample type selection.
        /// </summary>
        private IWizardStep GetNextStep()
        {
            if (Context.IsImportPending)
            {
                if (!Context.IsExcelFileImport && !Context.IsFallbackImport)
                {
                    return base.StepFactory.CreateProgress(RunImport);
                }
                return CreateImportStep();
            }
            return base.StepFactory.Create<SampleTypeSelectionStep>();
        }

        private bool ValidateInput()
        {
            if (!HasErrors)
            {
                return true;
            }
            // Adds the base class's Error text after a fixed prompt and shows it in a modal
            // message box titled with the main window's title.
            MessageBoxManager.Show("Please fix the following errors and try again:\r\n\r\n   " + Error, MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
            return false;
        }

        protected override void OnMoveBack()
        {
            // Undoes what ApplyDimensions wrote: width and height go back to 0, the rack flag is
            // cleared and the base metadata is reset from MetaDataArrayHolder.
            Context.Width = (Context.Height = 0);
            Context.Builder.IsRack = false;
            Context.BaseMetaData = MetaDataArrayHolder.MetaDataArray;
        }

        private IWizardStep RunImport()
        {
            global::NormeRex.PlugIns.ImportMethod.IImportResult importResult = ImportRoutine.Import();
            // The pending flag is cleared right after the import returns, whatever the result.
            Context.IsImportPending = false;
            if (importResult != null)
            {
                // A successful result leads to the layout step. A failure of type
                // MisInvalidConfigurationImportResult shows a failure step with its message.
                if (!importResult.Success)
                {
                    if (importResult is MisInvalidConfigurationImportResult)
                    {
                        return base.StepFactory.CreateFailure(new ErrorDetails(importResult.ErrorMessage));
                    }
                }
                else
                {
                    return base.StepFactory.Create<ImportLayoutStep>();
                }
            }
            // Reached for a null result and for any other kind of failed result.
            return CreateFallbackImportStep();
        }

        /// <summary>
        /// Gets a value indicating whether the current instance has errors.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has errors; otherwise, <c>false</c>.
        /// </value>
        public override bool HasErrors
        {
            get
            {
                // In microplate mode the samples-per-rack rule can never block navigation, since
                // no errors are reported.
                if (!IsMicroplateSelected)
                {
                    return base.HasErrors;
                }
                return false;
            }
        }

        private void SetupValidationRules()
        {
            // The expression names the property the rule is attached to.
            global::System.Linq.Expressions.Expression<Func<string>> exp = () => NumberOfSamplesPerRack;
            global::NormeRex.PlugIns.Validation.IValidationRule[] array = new global::NormeRex.PlugIns.Validation.IValidationRule[1];
            // Accepts integers from 1 to 100 inclusive. "0", "101", "abc" and null all fail,
            // because int.TryParse returns false for null.
            array[0] = new ValidationRule(() => int.TryParse(NumberOfSamplesPerRack, out var count) && (count >= 1) && count <= 100, () => "* Please provide a valid number of samples per rack, it must be number from 1 to 100.");
            AddRule(exp, array);
        }
    }
}
