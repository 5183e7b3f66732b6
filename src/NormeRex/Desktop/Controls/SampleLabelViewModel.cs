/*
 * Holds one label rule for editing: a condition, a label, a symbol index, text and highlight
 * colours, a row-highlight flag and the selected sample types. ExpressionHelper translates the
 * condition and label from invariant to current form in the constructor, and back again when they
 * are read through the Invariant properties or ToModel. Sample types and their summary live in a
 * CustomMultiSelectionProperty, whose UpdateTypes event is relayed as PropertyChanged. Most
 * setters notify with an empty property name, which marks every property as changed. ToModel turns
 * the current state into a new SampleReportLabelRule.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using NormeRex.Data;
using System.Collections;
using NormeRex.PlugIns.PropertyGrid;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Editors;

namespace NormeRex.Desktop.Controls
{
    public sealed class SampleLabelViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Fallback colours for a blank or null argument, and the values the colour setters treat
        /// as equal to each other regardless of letter case.
        /// </summary>
        private const string DefaultHighlightColour = "#ffffffff";
        private const string DefaultTextColour = "#ff000000";

        /// <summary>
        /// Owns the selection state behind Types and Summary; this class keeps no copy of either.
        /// </summary>
        private CustomMultiSelectionProperty _customSelectionListDC;
        private bool _isHighlightColumnVisible;
        private bool _isSampleTypesColumnVisible;
        private int _symbolIndex;
        private string _condition;

        /// <summary>
        /// A new rule: the given condition, no label, no sample types, no symbol and no highlight.
        /// </summary>
        public SampleLabelViewModel(string conditionInvariant, IEnumerable<ISelectableItem> collection, bool isSampleTypesColumnVisible, bool isHighlightColumnVisible)
            : this(conditionInvariant, string.Empty, string.Empty, 0, false, collection: collection, isSampleTypesColumnVisible: isSampleTypesColumnVisible, isHighlightColumnVisible: isHighlightColumnVisible)
        {
        }

        /// <summary>
        /// Builds the selection object first, subscribes to its UpdateTypes and loads the
        /// selectable items before the types string is assigned, so any UpdateTypes raised from
        /// then on is relayed as PropertyChanged.
        /// </summary>
        public SampleLabelViewModel(string conditionInvariant, string label, string types, int symbolIndex, bool highlightTableRow, string highlightColour = "", string textColour = "", IEnumerable<ISelectableItem> collection = null, bool isSampleTypesColumnVisible = false, bool isHighlightColumnVisible = false)
        {
			this._customSelectionListDC = new CustomMultiSelectionProperty();
			this._customSelectionListDC.UpdateTypes += _customSelectionListDC_UpdateTypes;
			this._customSelectionListDC.UpdateCollection(collection);

            _condition = ExpressionHelper.TranslateFromInvariantToCurrent(conditionInvariant);
            _label = ExpressionHelper.TranslateFromInvariantToCurrent(label);
            // Blank or null colours fall back to the defaults, e.g. a highlightColour of ""
            // becomes "#ffffffff". Both fields are then non-null, which the Equals calls in the
            // colour setters depend on.
            _textColour = string.IsNullOrWhiteSpace(textColour) ? DefaultTextColour : textColour;
            _highlightColour = string.IsNullOrWhiteSpace(highlightColour) ? DefaultHighlightColour : highlightColour;
            _customSelectionListDC.SelectedItems = types;
            _highlightTableRow = highlightTableRow;
            _isHighlightColumnVisible = isHighlightColumnVisible;
            _isSampleTypesColumnVisible = isSampleTypesColumnVisible;
            _symbolIndex = symbolIndex;
        }

        /// <summary>
        /// Gives direct access to the selection object that backs Types and Summary.
        /// </summary>
        public CustomMultiSelectionProperty SelectionDC
        {
            get
            {
                return this._customSelectionListDC;
            }
            set
            {
                this._customSelectionListDC = value;
            }
        }

        /// <summary>
        /// Passes through to the selection object without raising a notification here; this class
        /// reports Summary changes only when UpdateTypes fires.
        /// </summary>
        public string Summary
        {
            get
            {
                return this._customSelectionListDC.Summary;
            }
            set
            {
                this._customSelectionListDC.Summary = value;
            }
        }

        public bool IsHighlightColumnVisible
        {
            get
            {
                return this._isHighlightColumnVisible;
            }
            set
            {
                this._isHighlightColumnVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsSampleTypesColumnVisible
        {
            get
            {
                return this._isSampleTypesColumnVisible;
            }
            set
            {
                this._isSampleTypesColumnVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Unlike most setters, this one notifies by name. ToModel casts the value straight to
        /// RuleSymbol, so the index is read as that enum's underlying value.
        /// </summary>
        public int SymbolIndex
        {
            get
            {
                return this._symbolIndex;
            }
            set
            {
                this._symbolIndex = value;
                OnPropertyChanged("SymbolIndex");
            }
        }

        public string Condition
        {
            get
            {
                return this._condition;
            }
            set
            {
                this._condition = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Translated afresh on every read, so it always follows Condition; it has no field or
        /// notification of its own.
        /// </summary>
        public string ConditionInvariant
        {
            get
            {
                return ExpressionHelper.TranslateFromCurrentToInvariant(Condition);
            }
        }

        public string LabelInvariant
        {
            get
            {
                return ExpressionHelper.TranslateFromCurrentToInvariant(Label);
            }
        }

        private string _label;
        public string Label
        {
            get
            {
                return this._label;
            }
            set
            {
                this._label = value;
                OnPropertyChanged();
            }
        }

        private string _highlightColour;
        /// <summary>
        /// Example: with the field at "#FFFFFFFF", setting "#ffffffff" is skipped because both
        /// match the default ignoring case, while "#ffff0000" is stored and notifies. A differently
        /// cased non-default value, such as "#FFFF0000" over "#ffff0000", still counts as a change.
        /// </summary>
        public string HighlightColour
        {
            get
            {
                return this._highlightColour;
            }
            set
            {
                // Skip the update when the value is unchanged or both the old and new values are the default highlight colour (ignoring case).
                if (!this._highlightColour.Equals(value) && !(value.Equals(DefaultHighlightColour, StringComparison.InvariantCultureIgnoreCase) && this._highlightColour.Equals(DefaultHighlightColour, StringComparison.InvariantCultureIgnoreCase)))
                {
                    this._highlightColour = value;
                    OnPropertyChanged();
                }
            }
        }

        private string _textColour;
        /// <summary>
        /// Follows the same skip rule as HighlightColour, with "#ff000000" as the default.
        /// </summary>
        public string TextColour
        {
            get
            {
                return this._textColour;
            }
            set
            {
                // Skip the update when the value is unchanged or both the old and new values are the default text colour (ignoring case).
                if (!this._textColour.Equals(value) && !(value.Equals(DefaultTextColour, StringComparison.InvariantCultureIgnoreCase) && this._textColour.Equals(DefaultTextColour, StringComparison.InvariantCultureIgnoreCase)))
                {
                    this._textColour = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool _highlightTableRow;
        public bool HighlightTableRow
        {
            get
            {
                return this._highlightTableRow;
            }
            set
            {
                this._highlightTableRow = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Reads and writes the selection object's SelectedItems string; any notification comes
        /// from the selection object, not from this setter.
        /// </summary>
        public string Types
        {
            get
            {
                return this._customSelectionListDC.SelectedItems;
            }
            set
            {
                this._customSelectionListDC.SelectedItems = value;
            }
        }

        /// <summary>
        /// Relays a selection change: the empty-name notification refreshes all bindings, and
        /// Summary is then raised again by name.
        /// </summary>
        void _customSelectionListDC_UpdateTypes()
        {
            OnPropertyChanged();
            OnPropertyChanged("Summary");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// An empty property name tells data bindings that every property of the object may have
        /// changed.
        /// </summary>
        void OnPropertyChanged()
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(string.Empty));
            }
        }

        void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Builds a new rule on each call; when includeSampleTypes is false, Types is written as an
        /// empty string rather than the current selection.
        /// </summary>
        public SampleReportLabelRule ToModel(bool includeSampleTypes)
        {
            // HighlightTableRowSpecified copies the flag, so a false row highlight is marked
            // unspecified, while SymbolSpecified is always true.
            var slrr = new SampleReportLabelRule
            {
                Condition = this.ConditionInvariant,
                Label = this.LabelInvariant,
                Symbol = (RuleSymbol)this.SymbolIndex,
                SymbolSpecified = true, // Need explicitly setting symbolSpecified to true other wise it could make the index value greater or less than one after being serialised.
                BackColour = this.HighlightColour,
                ForeColour = this.TextColour,
                HighlightTableRowSpecified = this.HighlightTableRow,
                HighlightTableRow = this.HighlightTableRow,
                Types = includeSampleTypes ? this.Types : string.Empty
            };

            return slrr;
        }
    }
}
