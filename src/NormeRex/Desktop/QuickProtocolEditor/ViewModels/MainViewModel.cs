/*
 * Loads the macro list and the SCF transforms from the data hub's MTA configuration and exposes
 * them to the editor window. It writes each edit back through the hub. The constructor resolves
 * services, reads permissions once and attaches change handlers to every macro. It then selects
 * the first SCF transform, and that selection fills the row labels, colors and concentration
 * column of the DOT grid. A concentration edit becomes CSV in the selected transform's settings,
 * is pushed to the hub, logged and, with security enabled, recorded by the auditor. When the hub
 * allows it, matching run-detail user data items are refreshed from XPath lookups in the assay XML
 * and saved. Macros and transforms must load before the auditor takes its baseline copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Conversions;
using GalaSoft.MvvmLight;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.Desktop.QuickProtocolEditor.Core;
using NormeRex.Desktop.QuickProtocolEditor.Helpers;
using NormeRex.Desktop.QuickProtocolEditor.Models;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;
using GalaSoft.MvvmLight.CommandWpf;

namespace NormeRex.Desktop.QuickProtocolEditor.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        private readonly IDependencyContainer _dependencyContainer;
        private readonly QuickProtocolEditorDataHub _dataHub;
        private readonly QuickEditAuditor _auditTrailDelayEngine;
        private readonly MatrixTransformAnalysis _mtaConfig;

        private readonly string _title;
        /// <summary>
        /// Stays at its default 0 unless no SCF transform exists, in which case
        /// LoadExistingTransforms sets it to 1.
        /// </summary>
        private int _selectedEditorIndex;

        // Standard Curve Fit
        private IEnumerable<ScfModel> _scfTransforms;
        private ScfModel _selectedScfTransform;

        // --------------------
        // Transform Editor (DOT)
        // --------------------
        /// <summary>
        ///     Row numbers used to perform transform values shifting
        /// </summary>
        private string _leftColumnData;
        /// <summary>
        ///     Row colors for shifted values. Taken from shifted sample type
        /// </summary>
        private string _leftColumnColors;
        /// <summary>
        ///     The total transform rows count. Used by transform editors (DOT)
        /// </summary>
        private int _numRows;
        /// <summary>
        /// Holds the concentration strings of the selected transform. UpdateScfRowShifterProperties
        /// writes this field directly, so loading a transform does not go through the setter's
        /// write-back.
        /// </summary>
        private IEnumerable<string> _rightColumnData;

        // --------------------
        // Permissions
        // --------------------
        private readonly bool _isCanSaveProtocol;
        /// <summary>
        /// The permission flags are computed once in the constructor, so a permission change during
        /// the session is not seen by the view.
        /// </summary>
        private readonly bool _isCanEditConcentrations;
        private readonly bool _isCanEditMacros;

        // --------------------
        // Macro Editor
        // --------------------
        /// <summary>
        ///     Collection of macro items.
        /// </summary>
        private IEnumerable<MatrixTransformAnalysisMacro> _macroList;

        private readonly RelayCommand<MatrixTransformAnalysisMacro> _pasteMacroValueCommand;


        /// <summary>
        /// Initializes a new instance of the MainViewModel class.
        /// </summary>
        public MainViewModel(IDependencyContainer container)
        {
            if (container == null) throw new ArgumentNullException("container");

            _dependencyContainer = container;
            _dataHub = container.Resolve<QuickProtocolEditorDataHub>();
            _mtaConfig = QuickProtocolEditorDataHub.GetMtaConfig();

            _isCanSaveProtocol = EnhancedSecurity.CanPerformOperation(Operations.SaveProtocol, true, false);
            _isCanEditConcentrations = EnhancedSecurity.CanPerformOperation(Operations.EditTransforms, true, false);
            _isCanEditMacros = EnhancedSecurity.CanPerformOperation(Operations.EditXml, true, false);

            // Update paste from clipboard command.
            _pasteMacroValueCommand = new RelayCommand<MatrixTransformAnalysisMacro>(macro =>
                                                        {
                                                            // A null parameter is ignored, so the command does
                                                            // nothing without a bound macro.
                                                            if (macro == null) return;

                                                            // Carriage returns, line feeds and tabs are stripped
                                                            // so that copied cells become one value, e.g.
                                                            // "1.5\r\n" becomes "1.5".
                                                            macro.Value = System.Windows.Clipboard.GetText()
                                                                .Replace("\r\n", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
                                                        });

            // Title setter.
            _title = String.Concat("Quick Protocol Editor - ", QuickProtocolEditorDataHub.GetProtocolName());

            // Load macros.
            LoadExistingMacros();

            // Load transforms.
            LoadExistingTransforms();

            // Audit Trail (if applicable).
            if (EnhancedSecurity.IsEnabled)
            {
                // The auditor exists only when enhanced security is enabled; elsewhere
                // AuditTrailDelayEngine stays null, which is why every call on it uses "?.".
                _auditTrailDelayEngine = new QuickEditAuditor(container);
                // Baselines are copies taken after loading, so later edits to the live macros and
                // models do not alter them.
                AuditTrailDelayEngine.SetMacros(MacroList.ToList().CopyReflectionObject());
                // ScfTransforms is still null when no SCF transform was found, so an empty list is
                // recorded instead.
                AuditTrailDelayEngine.SetScfModels((ScfTransforms ?? Enumerable.Empty<ScfModel>()).ToList().CopyReflectionObject());
            }

            Log.Debug("MainWindow editors was successfully initialized.", ExceptionHolder.Error);
        }

        /// <summary>
        /// These services are resolved from the container on each access rather than cached.
        /// </summary>
        private IDependencyContainer Container { get { return _dependencyContainer; } }
        private ISecurityManagerClient EnhancedSecurity { get { return Container.Resolve<ISecurityManagerClient>(); } }
        private ILog Log { get { return Container.Resolve<ILog>(); } }

        // --------------------
        // Service Properties
        // --------------------
        public QuickProtocolEditorDataHub QuickProtocolEditorDataHub { get { return _dataHub; } }

        /// <summary>
        /// Null when enhanced security is disabled.
        /// </summary>
        internal QuickEditAuditor AuditTrailDelayEngine { get { return _auditTrailDelayEngine; } }

        /// <summary>
        /// The same object is edited in place by macro and concentration changes and then handed
        /// back to the hub by SetMtaConfig.
        /// </summary>
        private MatrixTransformAnalysis MtaConfig { get { return _mtaConfig; } }


        // --------------------
        // MainViewModel common Properties
        // --------------------
        public string Title { get { return _title; } }

        public int SelectedEditorIndex
        {
            get { return _selectedEditorIndex; }
            private set { _selectedEditorIndex = value; }
        }

        // --------------------
        // Standard Curve Fit
        // --------------------
        public bool IsAnyScfExists { get { return ScfTransforms?.Any() ?? false; } }

        public IEnumerable<ScfModel> ScfTransforms
        {
            get { return _scfTransforms; }
            private set { _scfTransforms = value; }
        }

        /// <summary>
        /// The setter rebuilds the grid data before raising its notifications, so bindings read the
        /// values of the new transform.
        /// </summary>
        public ScfModel SelectedScfTransform
        {
            get { return _selectedScfTransform; }
            set
            {
                _selectedScfTransform = value;
                UpdateScfRowShifterProperties();
                RaisePropertyChanged("SelectedScfTransform");
                RaisePropertyChanged("IsScfConcentrationsEditAvailable");
            }
        }

        // --------------------
        // Transform Editor (DOT)
        // --------------------
        /// <summary>
        ///     Row numbers used to perform transform values shifting
        /// </summary>
        public string LeftColumnData
        {
            get { return _leftColumnData; }
            private set { _leftColumnData = value; }
        }

        /// <summary>
        ///     Row colors for shifted values. Taken from shifted sample type
        /// </summary>
        public string LeftColumnColors
        {
            get { return _leftColumnColors; }
            private set { _leftColumnColors = value; }
        }

        /// <summary>
        ///     The total transform rows count. Used by transform editors (DOT)
        /// </summary>
        public int NumRows
        {
            get { return _numRows; }
            set { _numRows = value; }
        }

        /// <summary>
        /// The setter raises its notification and then persists the new values through
        /// UpdateScfTransformInMemory, so every grid edit reaches the configuration, the log and
        /// the audit trail.
        /// </summary>
        public IEnumerable<string> RightColumnData
        {
            get { return _rightColumnData; }
            set
            {
                _rightColumnData = value;
                RaisePropertyChanged("RightColumnData");
                UpdateScfTransformInMemory(value.ToArray());
            }
        }

        // --------------------
        // Permissions
        // --------------------
        public bool IsSaveOperationAvailable { get { return _isCanSaveProtocol; } }

        public bool IsCanEditConcentrations { get { return _isCanEditConcentrations; } }

        public bool IsCanEditMacros { get { return _isCanEditMacros; } }

        // --------------------
        // Macro Editor
        // --------------------
        public bool IsMacrosEditAvailable { get { return MacroList?.Any() ?? false; } }

        /// <summary>
        ///     Collection of macro items.
        /// </summary>
        public IEnumerable<MatrixTransformAnalysisMacro> MacroList
        {
            get { return _macroList; }
            private set { _macroList = value; }
        }

        public RelayCommand<MatrixTransformAnalysisMacro> PasteMacroValueCommand
        {
            get { return _pasteMacroValueCommand; }
        }


        #region Models Loading / Updating

        /// <summary>
        /// Each macro gets a handler that reacts to any of its property changes. The handler pushes
        /// the whole MTA configuration to the hub, logs the macro's name and value and, if present,
        /// records the change with the auditor.
        /// </summary>
        private void LoadExistingMacros()
        {
            MacroList = QuiPeDataHubHelper.GetMtaMacros(MtaConfig);
            Log.Debug(String.Format("Macros was resolved (Macros count: {0}).", MacroList.Count()),
                                                    ExceptionHolder.Error);

            foreach (var macro in MacroList)
            {
                macro.PropertyChanged += (sender, args) =>
                {
                    // This runs before the sender check, so the configuration is pushed for every
                    // change event, even when the sender is not a macro.
                    QuickProtocolEditorDataHub.SetMtaConfig(MtaConfig);

                    var macroModel = sender as MatrixTransformAnalysisMacro;

                    if (macroModel == null) return;

                    Log.Debug(String.Format("Macro \"{0}\" value updated: {1}.", macroModel.Name, macroModel.Value),
                                                    ExceptionHolder.Error);

                    AuditTrailDelayEngine?.RecordMacroChange(macroModel.Name, macroModel.Value);
                };
            }
        }

        /// <summary>
        /// The keys of the indexed result are used as the transform numbers in display names. Only
        /// the first transform becomes selected.
        /// </summary>
        private void LoadExistingTransforms()
        {
            var transforms = QuiPeDataHubHelper.GetIndexedScf(MtaConfig);

            if (!transforms.Any())
            {
                // SCF do not exist - opening DOT.
                SelectedEditorIndex = 1;
                // ScfTransforms and SelectedScfTransform stay null here, so IsAnyScfExists is
                // false and no grid data is built.
                return;
            }

            Log.Debug(String.Format("Standard Curve Fit transforms was resolved (Transforms count: {0}).", transforms.Count),
                                                                    ExceptionHolder.Error);

            // Retrieving SCF transforms from config xml and constructing non xml declared friendly name.
            var isSingleScf = transforms.Count == 1;
            // Names are built from each transform's class name. With one transform the name is
            // just its display name; with several, key 2 gives e.g. "2. DisplayName".
            var standardCurveTransforms = transforms.Select(scf => new ScfModel
            {
                Transform = scf.Value,
                Name = GetScfNonXmlDeclaredName(isSingleScf, scf.Key, scf.Value.ClassName)
            })
                .ToArray();

            ScfTransforms = standardCurveTransforms;
            // Assigning through the property, not the field, runs UpdateScfRowShifterProperties
            // and fills the grid for the first transform.
            SelectedScfTransform = standardCurveTransforms.First();
        }

        private string GetScfNonXmlDeclaredName(bool isSingleScf, int transformIndex, ClassName type)
        {
            // A null display name becomes empty, so with several transforms the name is only the
            // numeric prefix, e.g. "3. ".
            string displayName = TransformsInformation.DictionaryInfo[type].DisplayName ?? string.Empty;
            return isSingleScf ? displayName : string.Format("{0}. {1}", transformIndex, displayName);
        }

        /// <summary>
        /// Rebuilds the DOT grid for the selected transform. If the layout, the active container
        /// collection, the selection or its standard-curve settings are missing, it returns early
        /// and the earlier grid values stay in place.
        /// </summary>
        private void UpdateScfRowShifterProperties()
        {
            var runDetailsDesign = QuickProtocolEditorDataHub.LayoutManager.CurrentLayout;
            var scfConfig = SelectedScfTransform?.Transform?.Settings?.Item as StandardCurveFitSettings;
            if (runDetailsDesign == null
                || QuickProtocolEditorDataHub.LayoutManager.ActiveContainerCollection == null
                || SelectedScfTransform == null
                || scfConfig == null) return;

            var stype = scfConfig.StandardType;
            // The row count comes from the layout for the standard's sample type, scaled by the
            // container count from GetActiveContainerCollectionCount.
            var numRowsInDot = runDetailsDesign.CountTotal(stype, GetActiveContainerCollectionCount(), LayoutRowCountMeaning.Transforms);
            var fullNameFromArm = runDetailsDesign.SampleTypes.FirstOrDefault(t => t.Id == stype)?.Name;
            // Formatting a null name yields an empty string, so when the sample type is not found
            // the labels are plain numbers ("1", "2", ...).
            var rowPrefix = String.Format("{0}", fullNameFromArm);

            var leftColumnColors = runDetailsDesign.GetSampleTypeColorName(stype);
            // With prefix "Std" and 3 rows this gives "Std1", "Std2", "Std3", joined below as
            // "Std1,Std2,Std3", and the color name is repeated three times to match.
            var leftColumnShiftersData = Enumerable
                                                .Range(1, numRowsInDot)
                                                .Select(i => String.Format("{0}{1}", rowPrefix, i));

            // The stored CSV is read with the shared culture, the same one ConvertToCsv uses when
            // writing, so separators stay consistent between read and write.
            var concentrations = CsvFormatter.ReadCsvToStrings(scfConfig.Concentrations, CultureInfoHolder.Culture);

            NumRows = numRowsInDot;
            LeftColumnColors = string.Join(",", Enumerable.Repeat(leftColumnColors, numRowsInDot));
            LeftColumnData = string.Join(",", leftColumnShiftersData);
            // Assigned to the field to avoid writing the just-loaded values back and auditing
            // them; the view is notified at the end of this method.
            _rightColumnData = concentrations;

            RaisePropertyChanged("NumRows");
            RaisePropertyChanged("LeftColumnColors");
            RaisePropertyChanged("LeftColumnData");
            RaisePropertyChanged("RightColumnData");
        }

        /// <summary>
        /// Plex containers count as a single container, otherwise the active collection's container
        /// count is used.
        /// </summary>
        private int GetActiveContainerCollectionCount()
        {
            // Plate/Ribbon special case. ActiveContainerCollection gets ribbon
            // collection considering that active and passive are the same.
            return !QuickProtocolEditorDataHub.Measurements.UsePlexContainers
                ? QuickProtocolEditorDataHub.LayoutManager.ActiveContainerCollection.NumContainers
                : 1;
        }

        /// <summary>
        /// Stores the edited concentrations as CSV in the selected transform's settings, pushes the
        /// configuration, logs and audits the change, then optionally syncs the SCF section records
        /// into the run details.
        /// </summary>
        private void UpdateScfTransformInMemory(string[] values)
        {
            var scfConfig = SelectedScfTransform?.Transform?.Settings?.Item as StandardCurveFitSettings;
            if (scfConfig == null) return;

            var csv = CsvFormatter.ConvertToCsv(values, CultureInfoHolder.Culture);
            scfConfig.Concentrations = csv;

            // The hub receives the modified configuration before the section sync below reads the
            // assay XML.
            QuickProtocolEditorDataHub.SetMtaConfig(MtaConfig);

            Log.Debug(String.Format("Transform \"{0}\" concentrations updated: {1}.", SelectedScfTransform.Name, csv), ExceptionHolder.Error);
            AuditTrailDelayEngine?.RecordScfChange(SelectedScfTransform.Name, csv);

            // Update section records based on SCF. Used in TBWB mode to perform proper template comparison
            // in the following situation: User saves run with untouched SCF parameters, closes application and opens
            // the same run in QuickProtocolEditor, edits and chooses "Save As..." and enters same name - TBWB records
            // are replaced by QuickProtocolEditor values, but substances were the same, so that's right, as long as
            // concentration transforms cannot be edited in TBWB mode
            if (!QuickProtocolEditorDataHub.IsCanUpdateScfSections) return;
            // The "tns" prefix is what the section XPath expressions rely on to address elements
            // in the assay configuration namespace.
            var nsm = new XmlNamespaceManager(new NameTable());
            nsm.AddNamespace("tns", "http://www.normerex.com/matrixtransformanalysis");
            var xdoc = XDocument.Parse(QuickProtocolEditorDataHub.AssayConfigXml);
            var assayUserData = new List<AssayRunDetailsAssayUserDataItem>();
            // Existing properties are copied into a list so new items can be appended; the array
            // is replaced as a whole afterwards.
            Array.ForEach(QuickProtocolEditorDataHub.RunDetails.Assay.UserData.Properties, assayUserData.Add);
            foreach (var scfSection in QuickProtocolEditorDataHub.ScfSections)
            {
                // Sections whose XPath yields no value are skipped, so their existing user data
                // item keeps its old value.
                var targetMtaValue = GetXpathValue(xdoc, nsm, scfSection.ParamTable.MtaXPath);
                if (string.IsNullOrEmpty(targetMtaValue)) continue;
                // Items are matched by the section's id: an existing item is updated in place,
                // otherwise a new item is added.
                var item = assayUserData.FirstOrDefault(i => i.Id == scfSection.ParamTable.id);
                if (item == null)
                    assayUserData.Add(new AssayRunDetailsAssayUserDataItem() { Id = scfSection.ParamTable.id, Value = targetMtaValue });
                else
                    item.Value = targetMtaValue;
            }
            QuickProtocolEditorDataHub.RunDetails.Assay.UserData.Properties = assayUserData.ToArray();
            // Run details are saved on every concentration edit while section updates are allowed.
            QuickProtocolEditorDataHub.SaveRunDetails();
        }

        private string GetXpathValue(XDocument xdoc, XmlNamespaceManager nsm, string xpath)
        {
            var openParenthesisCount = xpath.TakeWhile(c => c == '(').Count();
            try
            {
                var plugInXpath = xpath.Insert(openParenthesisCount, "PlugIn");
                // A result that is not a node sequence, such as a number or string, fails the cast
                // and yields an empty string.
                var result = xdoc.Root?.XPathEvaluate(plugInXpath, nsm) as IEnumerable<object>;
                // Single requires exactly one attribute in the result. Zero or several attributes
                // throw, and the catch below turns that into a logged error and an empty string.
                return result == null
                    ? string.Empty
                    : result.OfType<XAttribute>().Single().Value;
            }
            catch (Exception ex)
            {
                // The log shows the expression as stored in the section, before "PlugIn" was
                // inserted.
                Log.Error("Unable to validate XPath: " + xpath + ".", ex);
                return string.Empty;
            }
        }

        #endregion
    }
}
