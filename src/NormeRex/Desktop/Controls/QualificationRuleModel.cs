/*
 * Edits one qualification rule: a condition and a label, plus display settings made up of colours,
 * a row highlight and a symbol chosen from a fixed table. Loading copies each field from a stored
 * QualificationRule, and the setters raise change notifications only on real changes. GetDataModel
 * builds a new rule with Specified flags derived from the values. Validate requires both a
 * condition and a label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.PropertyGrid;
using NormeRex.PlugIns.Validation;

namespace NormeRex.Desktop.Controls
{
    internal class QualificationRuleModel : ContextualModelBase<QualificationRule>
    {
        /// <summary>
        /// Shared by all instances and selected by position. Each entry pairs a RuleSymbol with a
        /// display name and a further string passed to SymbolModel.
        /// </summary>
        private static readonly SymbolModel[] _symbols =
        {
            new SymbolModel(RuleSymbol.None, "(None)", ""),
            new SymbolModel(RuleSymbol.Pass, "Pass", "Tick16"),
            new SymbolModel(RuleSymbol.Fail, "Fail", "Cross16"),
            new SymbolModel(RuleSymbol.Question, "Question", "Question16")
        };
        
        public QualificationRuleModel(IProtocolContext context) : base(context)
        {
            // A new rule starts with the (None) entry, the first in the table.
            SelectedSymbol = _symbols.FirstOrDefault();
        }

        public QualificationRuleModel(QualificationRule rule, IProtocolContext context) : this(context)
        {
            Condition = rule.Condition;
            Label = rule.Label;
            BackColour = rule.BackColour;
            ForeColour = rule.ForeColour;
            HighlightTableRow = rule.HighlightTableRow;
            // The symbol is looked up by value in the table rather than stored directly, so the
            // selection always refers to one of the shared entries.
            SelectedSymbol = _symbols.FirstOrDefault(m => m.Symbol == rule.Symbol);
        }

        public string Condition
        {
            get { return _condition; }
            set
            {
                // Equal values return early so bindings are not notified when nothing changed. The
                // other setters follow the same pattern.
                if(_condition == value)
                {
                    return;
                }

                _condition = value;
                RaisePropertyChanged(nameof(Condition));
            }
        }

        public string Label
        {
            get { return _label; }
            set
            {
                if(_label == value)
                {
                    return;
                }

                _label = value;
                RaisePropertyChanged(nameof(Label));
            }
        }
        public string BackColour
        {
            get { return _backColour; }
            set
            {
                if(_backColour == value)
                {
                    return;
                }

                _backColour = value;
                RaisePropertyChanged(nameof(BackColour));
            }
        }

        public string ForeColour
        {
            get { return _foreColour; }
            set
            {
                if(_foreColour == value)
                {
                    return;
                }

                _foreColour = value;
                RaisePropertyChanged(nameof(ForeColour));
            }
        }
        
        public bool HighlightTableRow
        {
            get
            {
                return _highlightTableRow;
            }

            set
            {
                if(_highlightTableRow == value)
                {
                    return;
                }

                _highlightTableRow = value;
                RaisePropertyChanged(nameof(HighlightTableRow));
            }
        }

        public IEnumerable<SymbolModel> Symbols => _symbols;

        /// <summary>
        /// Index into the shared table. Out-of-range values are ignored, and a valid set notifies
        /// both the index and SelectedSymbol.
        /// </summary>
        public int SelectedSymbolIndex
        {
            get
            {
                return Array.IndexOf(_symbols, SelectedSymbol);
            }
            set
            {
                if(value < 0 || value >= _symbols.Length)
                {
                    return;
                }
                
                SelectedSymbol = _symbols[value];
                RaisePropertyChanged(nameof(SelectedSymbolIndex));
                RaisePropertyChanged(nameof(SelectedSymbol));
            }
        }

        private SymbolModel SelectedSymbol { get; set; }

        private RuleSymbol Symbol => SelectedSymbol.Symbol;
        
        /// <summary>
        /// Checks the condition before the label and reports only the first missing one. Null and
        /// empty strings fail, but whitespace-only text passes.
        /// </summary>
        public override ValidationResult Validate()
        {
            if(string.IsNullOrEmpty(Condition))
            {
                return ValidationResult.Failed("Please specify a condition for the rule.", ErrorType.General);
            }

            if(string.IsNullOrEmpty(Label))
            {
                return ValidationResult.Failed("Please specify a label for the rule.", ErrorType.General);
            }

            return ValidationResult.Success();
        }

        /// <summary>
        /// HighlightTableRowSpecified mirrors the flag, so false is written as unspecified, and
        /// SymbolSpecified is false for None. The colours and the label are copied as they are.
        /// </summary>
        public override QualificationRule GetDataModel() =>
            new QualificationRule
            {
                Condition = Condition,
                Label = Label,
                BackColour = BackColour,
                ForeColour = ForeColour,
                HighlightTableRow = HighlightTableRow,
                HighlightTableRowSpecified = HighlightTableRow,
                Symbol = Symbol,
                SymbolSpecified = Symbol != RuleSymbol.None
            };
        
        private string _condition;
        private string _label;
        private string _backColour;
        private string _foreColour;
        private bool _highlightTableRow;

    }
}
