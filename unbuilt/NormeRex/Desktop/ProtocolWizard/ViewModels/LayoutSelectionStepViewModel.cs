/*
 * A wizard step that lets the user pick, create or edit a sample layout for the protocol being
 * built. On construction it derives a default layout configuration from the builder's sample
 * types. It then loads the user layout files from the configured folder, keeping only those of the
 * current kind (rack or rectangular) that pass validation against that configuration. If none
 * pass, a default layout is created and saved. The lazily built selector control shows the shared
 * _layouts list, and its selection events feed SelectedLayout, whose setter pushes the index back
 * to the control. Next stores the chosen layout in the builder and routes to data entry, review,
 * an import progress step or example measurements.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NormeRex.Common;
using NormeRex.Common.Desktop;
using NormeRex.Common.Desktop.Configuration;
using NormeRex.Common.Desktop.Notifications;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Persistence;
using NormeRex.Data.Persistence.RCI;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Dialogs.Helpers;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Shared;
using NormeRex.UserLayout.Selector;
using NormeRex.ImportMethods;
using System.IO;

namespace NormeRex.Desktop.ProtocolWizard.ViewModels
{
    public class LayoutSelectionStepViewModel : ProtocolWizardStepViewModelBase, Wizard.Steps.ILayoutManagementViewModel
    {
        /// <summary>
        /// Calibrator sample type id used for the default layout when the builder's sample types
        /// contain it; otherwise the first sample type's id is used.
        /// </summary>
        private const int DefaultSampleTypeId = 5;
        /// <summary>
        /// When true, and the context is an Excel or fallback import, Next runs the data extraction
        /// behind a progress step instead of going straight to review.
        /// </summary>
        private readonly bool _performImport;

        /// <summary>
        /// Built only on first read of Selector; the finalizer and the SelectedLayout setter check
        /// IsValueCreated so they never force its creation.
        /// </summary>
        private readonly Lazy<UserLayoutSelectorControl> _selector;

        private BaseLayout _selectedLayout;
        /// <summary>
        /// Maps each layout object in _layouts to the file it was loaded from or saved to, so an
        /// edit overwrites the same file; entries are swapped together with the list item in
        /// SerializeAndLoadLayout.
        /// </summary>
        private readonly Dictionary<BaseLayout, string> _layoutPath = new Dictionary<BaseLayout, string>();
        private readonly ObservableCollection<BaseLayout> _layouts = new ObservableCollection<BaseLayout>();

        private assayLayouts _layoutConfiguration;

        public LayoutSelectionStepViewModel(ProtocolWizardContext context, bool peformImport = false) : base(context)
        {
            _performImport = peformImport;

            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;

            // The control receives the _layouts collection itself, so later adds and replacements
            // in that collection are made on the same object it holds.
            _selector = new Lazy<UserLayoutSelectorControl>(() =>
            {
                var selector = new UserLayoutSelectorControl
                {
                    Columns = 2,
                    Rows = 3,
                    SizingMethod = ItemSizingMethod.SetImageSizeAuto,
                    PositionType = PositionType.Numeric,
                    ItemCaptions = "",
                    UsePositionHeaders = true,
                    ItemsBorder = 5,
                    ItemsMargin = 5,
                    Items = _layouts
                };

                selector.SelectedItemChanged += OnSelectedLayoutChanged;
                return selector;
            });

            // PreChecks must run before LoadLayouts, because LoadLayouts validates every file
            // against LayoutConfiguration and builds its fallback layout from it.
            PreChecks();

            LoadLayouts();

            NextCommand = new RelayCommand(ExecuteNextCommand, CanExecuteNextCommand);
        }

        private void PreChecks()
        {
            var sampleTypes = _context.Builder.SampleTypes;

            if (sampleTypes.Length == 0)
            {
                Logger.Write.Error("Sample Types are not defined.");
                PopupNotification.Show("Sample Types are not defined.", "NormeRex", NotificationType.Error);
                return;
            }

            var width = _context.Width;
            var height = _context.Height;
            // For example, sample type ids 2, 5 and 7 give 5, while ids 3 and 4 give 3.
            var calibratorTypeId = sampleTypes.Any(type => type.Id == DefaultSampleTypeId) ? DefaultSampleTypeId : sampleTypes[0].Id;

            var layout = LayoutDetailsFactory.CreateDefaultLayout(IsRack, width, height, calibratorTypeId, sampleTypes);

            LayoutConfiguration = layout.GetAssayLayout("", "");

            // Collects the ids of sample types whose inherent type is Negative; ids 4 and 9 become
            // "4,9", and no match gives an empty string.
            var calibratorIds = sampleTypes
                .Where(s => s.GetSampleTypeInherentTypeOrDefault() == InherentType.Negative)
                .Select(s => s.Id)
                .ToList();

            LayoutConfiguration.CalibratorIds = string.Join(",", calibratorIds);
        }

        private void LoadLayouts()
        {
            var samplesTypes = _context.Builder.SampleTypes;

            _layouts.Clear();
            _layoutPath.Clear();

            // Reads the layouts folder under impersonation; each returned entry pairs a layout
            // with its file path, which is kept in _layoutPath.
            var layoutsSource = EnhancedSecurity.ImpersonateAssayDataFunction(LayoutFileOperations.ImportUserLayouts, Configuration.AdminData.LayoutsFolderPath);
            var layouts = layoutsSource.GetUserLayoutsOfTypes(IsRack ? LayoutType.Rack : LayoutType.Rectangular);

            if (IsRack)
            {
                foreach (var kvp in layouts)
                {
                    var rack = LayoutDetailsFactory.ToLayoutDetailsRack(kvp.Key);

                    // Any validation message rejects the file, so only layouts compatible with the
                    // current configuration are offered.
                    if (rack.ValidateLayout(LayoutConfiguration).Any())
                        continue;

                    var newLayout = new RackLayout(samplesTypes, rack.Width, rack.Positions);
                    _layouts.Add(newLayout);
                    _layoutPath.Add(newLayout, kvp.Value);
                }
            }
            else
            {
                foreach (var kvp in layouts)
                {
                    var layout = LayoutDetailsFactory.ToLayoutDetails(kvp.Key);
                    if (UsePlexContainers && layout.IsMultiple)
                        continue;     // Skip multi-plex (details) layouts if UsePlexContainers is true
                    if (layout.ValidateLayout(LayoutConfiguration).Any())
                        continue;
                    var newLayout = new Layout(samplesTypes, layout.Width, layout.Height, layout.Containers, layout.IsMultiple);
                    _layouts.Add(newLayout);
                    _layoutPath.Add(newLayout, kvp.Value);
                }
            }

            // The fallback below runs only when no stored layout survived filtering.
            if (_layouts.Count != 0) 
                return;

            // Builds a layout of the current kind from LayoutConfiguration and saves it under a
            // new file name. The selection is then cleared, so the user must pick it before Next
            // is enabled.
            var defaultLayout = UserLayoutHelpers.GetUserLayout(LayoutConfiguration, IsRack ? Data.Xml.LayoutType.Rack : Data.Xml.LayoutType.Rectangular).CreateCopy();

            CreateNewLayout(defaultLayout);
            SelectedLayout = null;
        }

        public UserLayoutSelectorControl Selector { get { return _selector.Value; } }

        public IEnumerable<BaseLayout> Layouts { get { return _layouts; } }

        public BaseLayout SelectedLayout
        {
            get { return _selectedLayout; }
            private set
            {
                // This guard stops a loop: pushing the index to the control can raise
                // SelectedItemChanged, which sets the same layout back through SelectedLayoutIndex
                // and returns here.
                if (_selectedLayout == value)
                    return;
                _selectedLayout = value;
                RaisePropertyChanged(() => SelectedLayout);
                RaisePropertyChanged(() => SelectedLayoutIndex);
                RaisePropertyChanged(() => IsLayoutSelected);

                // Without a created control there is nothing to sync; the control's selection is
                // set once it exists and the selection changes again.
                if (!_selector.IsValueCreated)
                    return;
                Selector.SelectedItemIndex = SelectedLayoutIndex;
                if (SelectedLayoutIndex > -1)
                    Selector.ScrollIntoView(SelectedLayoutIndex);
            }
        }

        public int SelectedLayoutIndex 
        {
            // Gives -1 when nothing is selected or the layout is not in the list.
            get { return _layouts.IndexOf(SelectedLayout); }
            // Out-of-range values, including -1, are ignored, so the selection cannot be cleared
            // through the index.
            set { if (value > -1 && value < _layouts.Count) SelectedLayout = _layouts[value]; }
        }

        public assayLayouts LayoutConfiguration 
        {
            get { return _layoutConfiguration; }
            private set { _layoutConfiguration = value; }
        }

        public bool IsLayoutSelected { get { return SelectedLayout != null; } }

        /// <summary>
        /// True only when the builder has containers and there are more than one of them.
        /// </summary>
        public bool HasMultiplePlateData
        {
            get
            {
                var containers = _context.Builder.Containers;

                return (containers != null) && (containers.NumContainers > 1);
            }
        }

        public bool CanEditSelectedLayout { get { return true; } }

        /// <summary>
        /// Using Plex Containers - if true, generate containers with positions filled in
        /// </summary>
        public bool UsePlexContainers { get { return _context.Builder.UsePlexContainers; } }

        public bool IsRack { get { return _context.Builder.IsRack; } }

        /// <summary>
        /// Detaches the handler only if the control was ever created, so finalization does not
        /// build it.
        /// </summary>
        ~LayoutSelectionStepViewModel()
        {
            if (_selector.IsValueCreated)
                Selector.SelectedItemChanged -= OnSelectedLayoutChanged;
        }

        /// <summary>
        /// Clearing the selection first makes SerializeAndLoadLayout append the layout rather than
        /// replace the selected one. The file gets a new GUID name in the layouts folder.
        /// </summary>
        public void CreateNewLayout(UserLayoutType layout)
        {
            SelectedLayout = null;
            var filePath = FilePathHelper.GenerateUniqueFileNameInFolder(Configuration.AdminData.LayoutsFolderPath, Guid.NewGuid().ToString(), ".assay-samplelayout", false);

            layout.SampleTypes = _context.Builder.SampleTypes;
            SerializeAndLoadLayout(layout, filePath);

            var message = string.Format("Layout created: {0}", filePath);
            EnhancedSecurity.AddAuditTrailEntryOperation(Operations.CreateLayout, message);
        }

        public void EditSelectedLayout(UserLayoutType layout)
        {
            // A selection is required because the target file path is looked up from it in
            // _layoutPath.
            if (SelectedLayout == null)
            {
                Logger.Write.Error("Layout was not found.");
                PopupNotification.Show("Layout was not found.", "NormeRex", NotificationType.Error);
                return;
            }
            // After a successful write SerializeAndLoadLayout removes the old key, because the
            // edited layout is reloaded as a new object and is registered under the same path.
            var filePath = _layoutPath[SelectedLayout];

            layout.SampleTypes = _context.Builder.SampleTypes;
            SerializeAndLoadLayout(layout, filePath);

            var message = string.Format("Layout edited: {0}", filePath);
            EnhancedSecurity.AddAuditTrailEntryOperation(Operations.EditLayout, message);
        }

        private void ExecuteNextCommand()
        {
            // The layout is stored before routing so the next step finds it in the builder.
            _context.Builder.Layout = SelectedLayout;

            switch (_context.DataOrigin)
            {
                case DataOrigin.Manual:
                    RaiseNavigatingTo(new DataEntryStepViewModel(_context));
                    break;
                case DataOrigin.Import:
                    // When _performImport is false, or the import is neither Excel nor fallback,
                    // control falls through to the direct review step below.
                    if (_performImport)
                        if (_context.IsExcelFileImport || _context.IsFallbackImport)
                        {
                            // Runs on the progress step. On success it creates the review step on
                            // the UI thread; otherwise it returns null with the extractor's error
                            // message.
                            var calculation = new WizardOperationProcessor((out string errorMessage) =>
                            {
                                errorMessage = null;

                                var data = LayoutDataExtractor.GetDataFromExcelFile(_context, null);

                                if (data.Success)
                                    return ThreadingHelper.CreateWizardStepInUIThread<DataReviewStepViewModel>(_context);

                                errorMessage = data.ErrorMessage;
                                return null;

                            });

                            RaiseNavigatingTo(new ProgressStepViewModel(_context, calculation));
                            break;
                        }
                    RaiseNavigatingTo(new DataReviewStepViewModel(_context));
                    break;
                default:
                    // For other origins, example measurements are shown only when a Calculations
                    // matrix exists and the layout places a Negative or ReferenceRange sample.
                    if ((_context.Builder.Matrices.Any(x => x.Type == Data.Xml.assayMatrixType.Calculations)) && IsSpecialSampleUsed())
                        RaiseNavigatingTo(new ExampleMeasurementsStepViewModel(_context));
                    else
                        RaiseNavigatingTo(new DataEntryStepViewModel(_context));
                    break;
            }
        }

        private bool IsSpecialSampleUsed()
        {
            // Only types with InherentTypeSpecified count. Racks are searched by position,
            // rectangular layouts across every container's positions, and the cast follows IsRack.
            var specialSampleTypes = SelectedLayout.SampleTypes
                                            .Where(st => (st.InherentTypeSpecified) && 
                                                           (( st.InherentType == InherentType.Negative) || 
                                                            ( st.InherentType == InherentType.ReferenceRange)))
                                            .Select(st => st.Id)
                                            .ToList();

            return IsRack ? 
                    ((RackLayout)SelectedLayout).Positions.Any(st => specialSampleTypes.Contains(st.TypeId)) : 
                    ((Layout)SelectedLayout).Containers.SelectMany(cont => cont.Positions).Any(st => specialSampleTypes.Contains(st.TypeId));
        } 

        /// <summary>
        /// Clears the chosen layout and metadata so going back leaves no stale selection in the
        /// builder.
        /// </summary>
        protected override void BackCommandExecute()
        {
            _context.Builder.Layout = null;
            _context.BaseMetaData = null;
            base.BackCommandExecute();
        }

        private void SerializeAndLoadLayout(UserLayoutType layout, string savePath)
        {
            // The action ignores its parameters and uses the captured savePath and layout. It
            // creates the folder when missing and throws IOException when the path has no
            // directory part.
            Action<string, UserLayoutType> saveLayout = (p, l) =>
                {
                    var dir = Path.GetDirectoryName(savePath);
                    if (string.IsNullOrEmpty(dir))
                        throw new IOException("Target file path is not valid.");

                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);

                    NormeRexObjectSerializer.SerializeToFile(layout, savePath);
                };

            BaseLayout newBase;

            try
            {
                EnhancedSecurity.ImpersonateAssayDataAction(saveLayout, savePath, layout);
            }
            catch (Exception ex)
            {
                // On any write failure the error is logged and shown, and both collections and the
                // selection stay as they were.
                Logger.Write.Error("Unable to write a layout data to the given location.", ex);
                PopupNotification.Show(ex.Message, "NormeRex", NotificationType.Error);
                return;
            }

            // Replace layout
            newBase = LayoutDetailsFactory.ToLayoutDetailsBase(layout);

            // This branch and the list replacement below use the old selection;
            // SelectedLayoutIndex is looked up by object, so it must be read before SelectedLayout
            // becomes newBase. For example, editing the item at index 2 replaces _layouts[2] and
            // moves its path entry to the new object.
            if (SelectedLayout != null)
                _layoutPath.Remove(SelectedLayout);
            _layoutPath.Add(newBase, savePath);

            if (SelectedLayout == null)
                _layouts.Add(newBase);
            else
                _layouts[SelectedLayoutIndex] = newBase;

            // Selecting the new object refreshes the bindings and moves the control to its index.
            SelectedLayout = newBase;
        }

        /// <summary>
        /// Copies the current SelectedLayout into the builder. When the control reports a real
        /// selection (index above -1) it adopts the control's index; a -1 from the control leaves
        /// SelectedLayout unchanged.
        /// </summary>
        private void OnSelectedLayoutChanged(object sender, SelectedIndexChangedEventArgs e)
        {
            _context.Builder.Layout = SelectedLayout;

            if (e.SelectedIndex > -1)
                SelectedLayoutIndex = Selector.SelectedItemIndex;
        }

        /// <summary>
        /// Next is enabled only while a layout is selected.
        /// </summary>
        private bool CanExecuteNextCommand()
        {
            return IsLayoutSelected;
        }
    }
}
