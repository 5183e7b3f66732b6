using System.Collections;
using System.Collections.Generic;
using System.Linq;

using NormeRex.Data;
using NormeRex.Desktop.SeriesTableEditor;

using Syncfusion.Linq;

namespace NormeRex.Desktop.Analysis.Controls
    {
    /// <summary>
    ///     Property editor for [Name].[Units] strings, which typically store compound concentration units and label.
    /// </summary>
    public class ConcentrationsPropertyEditorControl : SeriesPropertyEditorControl
        {
        /// <summary>
        ///     Initializes a new instance of the
        ///     <see cref="ConcentrationsPropertyEditorControl" />
        ///     class.
        /// </summary>
        public ConcentrationsPropertyEditorControl()
            {
            }

        /// <summary>
        ///     Optionally initializes the property editor control with settings.
        /// </summary>
        /// <param name="settings">
        ///     A string representing the settings for the property editor.
        /// </param>
        public override void Initialize(string settings)
            {
            base.Initialize(settings);

            // Must follow base.Initialize, which is expected to create _tableEditor; hooking
            // SingleUnitsChanged makes a units edit write back like a table edit.
            _tableEditor.IncludeSingleUnitsEditor = true;
            _tableEditor.SingleUnitsChanged += OnDataChanged;
            }

        /// <summary>
        ///     Establishes a data binding for this property editor control.
        /// </summary>
        /// <param name="context">
        ///     The context for the binding.
        /// </param>
        /// <param name="valuePropertyName">
        ///     The property name to use on the context for this binding.
        /// </param>
        /// <param name="isWriteable">
        ///     A value indicating whether the property should be read-only.
        /// </param>
        public override void SetupValueBinding(object context, string valuePropertyName, bool isWriteable)
            {
            // These fields are stored before GetValues runs because GetValues reads _context and
            // _valuePropertyName.
            _isWriteable = isWriteable;
            _valuePropertyName = valuePropertyName;
            _context = context;

            List<object> elements = GetValues();

            // The bound collection is expected to hold exactly two items, each with a string
            // Value: the first is a comma-separated list of concentrations and the second the
            // shared unit. Fewer than two items throws on indexing.
            List<string> lines = elements?.Select(item => GetValue<string>(item, "Value")).ToList();

            if (lines == null) return;

            // A null first line leaves the column data null instead of throwing.
            _tableEditor.RightColumnData = lines[0]?.Split(',');
            _tableEditor.SingleUnits     = lines[1];
            _tableEditor.IsReadOnly      = !isWriteable;
            }

        /// <summary>
        ///     Sets the values in the data context of the object being edited.
        /// </summary>
        protected override void SetBoundValue()
            {
            var elements = GetValues();

            if (elements == null) return;

            // Writes the column back as CSV, the reverse of the comma split used when loading, so
            // the order in elements[0] and elements[1] must match SetupValueBinding.
            string text = CsvFormatter.ConvertToCsv(_tableEditor.GetRightColumnData());

            SetValue(elements[0], "Value", text);
            SetValue(elements[1], "Value", _tableEditor.SingleUnits);
            }

        private List<object> GetValues()
            {
            // Materialises the bound enumerable into a list so the two items can be accessed by
            // index; a missing or null property yields null.
            var list = GetValue<IEnumerable>(_context, _valuePropertyName)?.ToList<object>();

            return list?.ToList();
            }
        }
    }
