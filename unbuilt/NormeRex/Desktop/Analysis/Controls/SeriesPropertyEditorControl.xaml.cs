/*
 * Shows a two-column series table: the left column holds generated row names grouped by sample
 * type, and the right column holds the values the user edits. Initialize parses a
 * semicolon-separated settings string, copies it onto the table editor, then calls TryBind, which
 * reads the layout and containers from the external context and rebuilds the rows on the
 * dispatcher. Table edits and rebuilds both restart a delay engine. When it elapses,
 * ExecuteChanged runs on the UI thread, refreshes the container summary and writes the right
 * column as CSV into the bound property. _disableChanged mutes edit notifications while TryBind
 * reshapes the table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using NormeRex.Common;
using NormeRex.Common.Desktop;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.PropertyEditor.EditorControls;
using NormeRex.Desktop.SeriesTableEditor;
using NormeRex.Desktop.SeriesTableEditor.Common;
using NormeRex.Desktop.Shared;
using NormeRex.PlugIns.Interfaces.Desktop;

namespace NormeRex.Desktop.Analysis.Controls
{
	public class SeriesPropertyEditorControl : PanelCustomPropertyEditorControlBase
	{
		/// <summary>
		/// Names of external-context properties that TryBind reads and whose change notifications
		/// trigger a rebuild.
		/// </summary>
		private const string LayoutPropertyName = "Layout";
		private const string ContainersPropertyName = "Containers";

        /// <summary>
        /// Registers this type as its own default style key, so WPF looks up the control's template
        /// by SeriesPropertyEditorControl rather than by the base class.
        /// </summary>
        static SeriesPropertyEditorControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SeriesPropertyEditorControl), 
                                                     new FrameworkPropertyMetadata(typeof(SeriesPropertyEditorControl)));
        }

        /// <summary>
        /// Set when focus is requested before the table editor is initialized;
        /// OnSampleTypeEditorReady consumes it once the editor has loaded.
        /// </summary>
        private bool _needToFocus;
        /// <summary>
        /// Extends ParamTableDetails with the extra keys that ParseSettings reads; the base class
        /// supplies the row-count and column helpers used by ApplySettings and TryBind.
        /// </summary>
        private class ParameterSettings: ParamTableDetails
        {
            public ParameterSettings()
            {
                SampleTypes = new List<int>();
            }

            /// <summary>
            /// Sample type ids in the order they were parsed; TryBind emits one block of rows per
            /// entry in this order, so a repeated id produces a repeated block.
            /// </summary>
            public List<int> SampleTypes { get; private set; }

            public bool SeriesDisabled { get; set; }

            public string NameInline { get; set; }
            public string DataInline { get; set; } 
        }
        private ParameterSettings _parameterSettings;

        /// <summary>
        /// Wraps the table editor so that SetupDataContainer can hand it to the base class.
        /// </summary>
        protected class DataContainer: DataContainerBase
        {
            public DataContainer(SeriesTableEditor.SeriesTableEditor editor)
            {
                Editor = editor;
            }

            public SeriesTableEditor.SeriesTableEditor Editor { get; private set; }
        }

		protected readonly SeriesTableEditor.SeriesTableEditor _tableEditor = new SeriesTableEditor.SeriesTableEditor();

        /// <summary>
        /// Elapsed is wired to OnChangedExecute in the constructor; OnDataChanged and TryBind
        /// restart it, so the write-back happens through this engine rather than on each edit.
        /// </summary>
        private readonly DelayOperationEngine _delayedAction = new DelayOperationEngine(300);

        public SeriesPropertyEditorControl()
        {
            _delayedAction.Elapsed += OnChangedExecute;

            _tableEditor.Margin = new Thickness(2.0);
			_tableEditor.IncludePasteButton = true;

            // A focus request made before the editor loads is honoured here, through _needToFocus.
            _tableEditor.Loaded += OnSampleTypeEditorReady;
        }
        
        /// <summary>
        /// Elapsed may be raised off the UI thread; the action runs directly only when already on
        /// the dispatcher thread and is otherwise queued with BeginInvoke, because it touches the
        /// table editor and the bound context.
        /// </summary>
        private void OnChangedExecute(object sender)
        {
            Action action = ExecuteChanged;

            if (Thread.CurrentThread == Dispatcher.Thread)
            {
                action();
            }
            else
            {
                var result = Dispatcher.BeginInvoke(action);
            }
        }

        protected override DataContainerBase SetupDataContainer()
        {
            return new DataContainer(_tableEditor);
        }

        /// <summary>
        /// The settings must be parsed first: ApplySettings reads _parameterSettings, and the
        /// rebuild queued by TryBind iterates its SampleTypes.
        /// </summary>
        public override void Initialize(string settings)
        {
            _parameterSettings = ParseSettings(settings);
            ApplySettings();
            TryBind();
        }
        
        /// <summary>
        /// The handler is detached from the previous context before the swap, so a replaced context
        /// can no longer trigger rebuilds; TryBind then refreshes from the new one, or does nothing
        /// if it is null.
        /// </summary>
        public override void SetExternalContext(IExternalContext externalContext)
        {
            if (_externalContext != null)
            {
                _externalContext.PropertyChanged -= OnExternalContextPropertyChanged;
            }

            _externalContext = externalContext;

            if (_externalContext != null)
            {
                _externalContext.PropertyChanged += OnExternalContextPropertyChanged;
            }

            TryBind();
        }

        private void OnExternalContextPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only these two properties trigger a rebuild; UsePlexContainers is read again only
            // when one of them changes.
            if (e.PropertyName == LayoutPropertyName || e.PropertyName == ContainersPropertyName)
            {
                TryBind();
            }
        }

        /// <summary>
        /// The three values are read on the calling thread and captured by the queued action. A
        /// null context gives a null layout and containers, so the action returns early, and
        /// UsePlexContainers falls back to false.
        /// </summary>
        private void TryBind()
        {
            var layout = _externalContext?.GetPropertyValue<Layout>(LayoutPropertyName);
            var containers = _externalContext?.GetPropertyValue<Containers<double>>(ContainersPropertyName);
            var plexContainers = _externalContext?.GetPropertyValue<bool>("UsePlexContainers") ?? false;

	        Action action = () =>
	                        {
	                            if (layout == null || containers == null)
	                            {
	                                return;
	                            }

                                // Setting NumRows and the column properties can raise DataChanged;
                                // the flag keeps OnDataChanged from restarting the delay for each
                                // one, and a single restart follows at the end.
                                _disableChanged = true;

                                var rows = 0;
                                var nameList = new List<string>();
                                var colorList = new List<string>();
		                        foreach (var s in _parameterSettings.SampleTypes)
		                        {
		                            var id = s;
                                    // get the num rows for the table from the settings and sample type
                                    var numRows = _parameterSettings.GetCorrectNumRows(layout, containers, plexContainers, id);

                                    rows += numRows;
                                    var id1 = s;
                                    // If the layout has no sample type with this id, the name is
                                    // null, which string.Format prints as empty, so the rows are
                                    // named just "1", "2" and so on.
                                    var sampleType = layout.SampleTypes.FirstOrDefault(c2 => c2.Id == id1);

                                    var sampleTypeName = sampleType?.Name;

		                            // For example, a sample type named "STD" with 3 rows adds
		                            // "STD1", "STD2", "STD3"; zero rows adds nothing.
		                            nameList.AddRange(Enumerable.Range(1, numRows).Select(r => string.Format("{0}{1}", sampleTypeName, r)));

		                            var sampleTypeColorName = layout.GetSampleTypeColorName(id);
                                    // One colour is added per row, so the comma-joined colour list
                                    // lines up with the row names.
                                    colorList.AddRange(Enumerable.Repeat(sampleTypeColorName, numRows));
		                        }

                                _tableEditor.NumRows = rows;

                                _tableEditor.LeftColumnColors = string.Join(",", colorList);

		                        // A configured NameBase switches the left column to Auto mode with
		                        // that base, and the names built above are discarded.
		                        if (_parameterSettings.NameBase != null)
		                        {
			                        _tableEditor.LeftColumnType = LeftColumnType.Auto;
			                        _tableEditor.LeftColumnData = _parameterSettings.NameBase;
		                        }
		                        else
		                        {
			                        _tableEditor.LeftColumnType = LeftColumnType.Manual;
			                        _tableEditor.LeftColumnData = string.Join(",", nameList);
		                        }

                                _disableChanged = false;

                                // notify the analysis summary calculation to update.
                                _delayedAction.Restart();
	                        };

            var result = Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Each semicolon-separated item is tested against every key prefix, ignoring case, and
        /// unknown items are ignored. Text after the first "=" is kept whole. A repeated key
        /// overwrites the earlier value, except SampleTypes, whose values are appended, so
        /// "SampleTypes=1;SampleTypes=2" gives [1, 2].
        /// </summary>
        private static ParameterSettings ParseSettings(string s)
        {
            var parameters = new ParameterSettings();

            var items = s.Split(';');
            for (var i = 0; i < items.Length; i++)
            {
                var item = items[i];

                if (item.StartsWith("NameTitle=", StringComparison.OrdinalIgnoreCase))
                {
                    parameters.NameTitle = item.Substring("NameTitle=".Length);
                }

                if (item.StartsWith("DataTitle=", StringComparison.OrdinalIgnoreCase))
                {
                    parameters.DataTitle = item.Substring("DataTitle=".Length);
                }

                if (item.StartsWith("NameInline=", StringComparison.OrdinalIgnoreCase))
                {
                    parameters.NameInline = item.Substring("NameInline=".Length);
                }

                if (item.StartsWith("DataInline=", StringComparison.OrdinalIgnoreCase))
                {
                    parameters.DataInline = item.Substring("DataInline=".Length);
                }

                if (item.StartsWith("DataType=", StringComparison.OrdinalIgnoreCase))
                {
                    assaySectionParamTableDataType v;
                    // DataType values are matched ignoring case; a value that fails to parse
                    // leaves the default.
                    if (Enum.TryParse(item.Substring("DataType=".Length), true, out v))
                    {
                        parameters.DataType = v;
                    }
                }
                
                if (item.StartsWith("RowCount=", StringComparison.OrdinalIgnoreCase))
                {
                    LayoutRowCountMeaning v;
                    // Unlike DataType, RowCount values must match the enum name's case exactly.
                    if (Enum.TryParse(item.Substring("RowCount=".Length), out v))
                    {
                        parameters.RowCountMeaning = v;
                    }
                }

                if (item.StartsWith("SampleTypes=", StringComparison.OrdinalIgnoreCase))
                {
                    var sampleTypes = CsvFormatter.ReadCsvToInts(item.Substring("SampleTypes=".Length));
                    parameters.SampleTypes.AddRange(sampleTypes);
                }

                if (item.StartsWith("NameBase=", StringComparison.OrdinalIgnoreCase))
                {
                    parameters.NameBase = item.Substring("NameBase=".Length);
                }

                if (item.StartsWith("SeriesDisabled=", StringComparison.OrdinalIgnoreCase))
                {
                    var s1 = item.Substring("SeriesDisabled=".Length);
                    bool v;
                    // Any value that does not parse as true, including malformed text, yields
                    // false.
                    parameters.SeriesDisabled = bool.TryParse(s1, out v) && v;
                }

                if (item.StartsWith("AutoResolveSequence=", StringComparison.OrdinalIgnoreCase))
                {
                    var s1 = item.Substring("AutoResolveSequence=".Length);
                    bool v;
                    parameters.AutoResolveSequence = bool.TryParse(s1, out v) && v;
                }
            }

            return parameters;
        }

        /// <summary>
        /// Copies the parsed settings onto the table editor. The LeftColumnData and LeftColumnType
        /// set here are overwritten by TryBind once a layout and containers are available.
        /// </summary>
        private void ApplySettings()
        {
            _tableEditor.LeftColumnTitle = _parameterSettings.NameTitle;
            _tableEditor.RightColumnTitle = _parameterSettings.DataTitle;
            _tableEditor.NameInline = _parameterSettings.NameInline;
            _tableEditor.DataInline = _parameterSettings.DataInline;
            _tableEditor.RightColumnType = _parameterSettings.GetRightColumnType();
            _tableEditor.EnableRepeat = _parameterSettings.GetEnableRepeat();
            _tableEditor.LeftColumnData = _parameterSettings.BuildLeftColumnData();
            _tableEditor.LeftColumnType = _parameterSettings.GetLeftColumnType();
            _tableEditor.SeriesOptions = _parameterSettings.GetSeriesOptions();
            _tableEditor.NumberFormatting = _parameterSettings.GetNumberFormatting();
            _tableEditor.NumberFormattingPrecision = _parameterSettings.GetNumberFormattingPrecision();
            _tableEditor.AutoResolveSequence = _parameterSettings.AutoResolveSequence;
            _tableEditor.SeriesDisabled = _parameterSettings.SeriesDisabled;

			// Dose replicate options are offered only for the dose_response data type.
			_tableEditor.HasDoseReplicateOptions = _parameterSettings.DataType == assaySectionParamTableDataType.dose_response;

            _tableEditor.DataChanged += OnDataChanged;
        }

        protected void OnDataChanged(object sender, EventArgs e)
        {
            if (!_disableChanged)
            {
                _delayedAction.Restart();
            }
        }

        /// <summary>
        /// Serializes the right column to CSV and pushes it to the bound property; subclasses can
        /// override how the value is written back.
        /// </summary>
        protected virtual void SetBoundValue()
        {
            var output = CsvFormatter.ConvertToCsv(_tableEditor.GetRightColumnData());
            SetValue(_context, _valuePropertyName, output);
        }
        
        /// <summary>
        /// Uses reflection to find the property by name. A null context, an empty name or a missing
        /// property makes this a silent no-op, and the setter is called only when the text differs
        /// from the current value.
        /// </summary>
        protected void SetValue(object context, string valuePropertyName, string value)
        {
            if (context == null || string.IsNullOrEmpty(valuePropertyName))
            {
                return;
            }

            var propertyInfo = context.GetType().GetProperty(valuePropertyName);
            if (propertyInfo == null)
            {
                return;
            }

            var oldValue = (string)propertyInfo.GetValue(context, null);
            if (oldValue != value)
            {
                propertyInfo.SetValue(context, value, null);
            }
        }

	    /// <summary>
	    /// Runs on the UI thread through OnChangedExecute; the summary is refreshed before the
	    /// bound value is written.
	    /// </summary>
	    private void ExecuteChanged()
	    {
            UpdateSummary();
            SetBoundValue();
        }

        private void UpdateSummary()
        {
            var output = CsvFormatter.ConvertToCsv(_tableEditor.GetRightColumnData());
	        // An empty table shows "N/A". Otherwise the numbers, kept invariant in the CSV, are
	        // converted to the current culture for display only.
	        _container.Summary = string.IsNullOrEmpty(output) == false ? CsvFormatter.ConvertDoublesCsvCulture(output, CultureInfo.InvariantCulture, CultureInfo.CurrentCulture) : "N/A";
        }

        /// <summary>
        /// Returns null when there is no context or property name, so callers treat an unbound
        /// control as having no value.
        /// </summary>
        protected T GetValue<T>(object context, string valuePropertyName) where T:class
        {
            if (context != null && string.IsNullOrEmpty(valuePropertyName) == false)
            {
                return context.GetPropertyValue<T>(valuePropertyName);
            }

            return default(T);
        }

        private string GetCurrentValue()
        {
            return GetValue<string>(_context, _valuePropertyName);
        }

        private void OnSampleTypeEditorReady(object sender, EventArgs e)
        {
            if (_needToFocus)
            {
                _needToFocus = false;
                _tableEditor.FocusFirstCell();
            }
        }

        /// <summary>
        /// Returns the control to an unbound, writable state; the table's IsReadOnly flag is left
        /// as it was.
        /// </summary>
        public override void ClearValueBinding()
        {
            _isWriteable = true;
            _valuePropertyName = null;
            _context = null;
        }

        /// <summary>
        /// The bound string is split on commas into the right column, so "1,2,3" fills three cells
        /// and a null value leaves the column empty; SetBoundValue writes it back in the same CSV
        /// form.
        /// </summary>
        public override void SetupValueBinding(object context, string valuePropertyName, bool isWriteable)
        {
            _isWriteable = isWriteable;
            _valuePropertyName = valuePropertyName;
            _context = context;

            _tableEditor.IsReadOnly = !isWriteable;

            var value = GetCurrentValue();
            _tableEditor.RightColumnData = value == null ? new string[] { } : value.Split(',');
        }

        /// <summary>
        /// Only value binding is supported by this editor.
        /// </summary>
        public override void SetupSingleSelectionBinding(object context, string collectionPropertyName, string selectedIndexPropertyName)
        {
            throw new NotSupportedException();
        }

		/// <summary>
		/// Accepts every value; no validation is done here.
		/// </summary>
		public override bool ValidateCurrentValue(string propertyName, object value, System.Xml.XmlDocument document, out string errorMessage)
        {
            errorMessage = null;
            return true;
        }

        /// <summary>
        /// Before the table editor is initialized, focus is deferred to its Loaded handler through
        /// _needToFocus.
        /// </summary>
        public override void InvokeOpeningFocus()
        {
            if (_tableEditor.IsInitialized)
            {
				_tableEditor?.FocusFirstCell();
            }
            else
            {
                _needToFocus = true;
            }
        }

        protected object _context;

        protected string _valuePropertyName;

        protected bool _isWriteable;
		private IExternalContext _externalContext;
		private bool _disableChanged;
    }
}
