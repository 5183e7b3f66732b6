/*
 * Edits one quality control observation in the wizard. The constructor copies the model's name,
 * expression, matrix, SD limit and output kind into bindable properties, and GetObservationModel
 * writes the edited values back into the same object. The matrix is kept either as free text or as
 * a zero-based index into the assay matrices; the static UseMatrixNamesCombo flag, shared by all
 * instances, picks which one. Choosing a matrix by index also copies that matrix's numerical
 * formatting into the observation. Two validation rules guard the expression and the SD limit, and
 * the remove command only raises an event.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Dialogs.Helpers;

namespace NormeRex.Desktop.QualityControl.ViewModels
{
    /// <summary>
    /// Each member carries its display text in a Description attribute.
    /// </summary>
    public enum OutputType
    {
        [System.ComponentModel.Description("Table")]
        Table,
        [System.ComponentModel.Description("CUSUM")]
        CUSUM,
        [System.ComponentModel.Description("Levey-Jennings")]
        LeveyJennings
    }

    public class RemovableObservationViewModel : DataValidationViewModel
    {
        /// <summary>
        /// Built once from Enum.GetValues, so the choices are listed in value order: Table, CUSUM,
        /// LeveyJennings.
        /// </summary>
        private static readonly List<OutputType> _OutputTypes = Enum.GetValues(typeof (OutputType)).OfType<OutputType>().ToList();
        /// <summary>
        /// When true, GetObservationModel writes Matrix as SelectedMatrixNameIndex plus one instead
        /// of the Matrix text, for every instance at once.
        /// </summary>
        private static bool _UseMatrixNamesCombo;

        private List<assayMatrix> _AssayMatrices;
        private string _Expression;
        private string _Name;
        private string _Matrix;
        private int _SelectedMatrixNameIndex;
        private string _Limits;
        private string _SelectedLeveyJenningsLimit;
        private bool _IsLeveyJenningsSelected;
        private OutputType _SelectedOutputType;
        private bool _CanRemove;
        private readonly RelayCommand _RemoveCommand;
        public event EventHandler ObservationRemoving;

        public static bool UseMatrixNamesCombo
        {
            get { return _UseMatrixNamesCombo; }
            set { _UseMatrixNamesCombo = value; }
        }

        public RemovableObservationViewModel(QualityControlObservation observation, List<assayMatrix> assayMatrices = null)
        {
            Observation = observation;
            _AssayMatrices = assayMatrices;
            if (_AssayMatrices != null)
            {
                if (_AssayMatrices.Any())
                {
                    // Only fills in formatting the observation lacks, taking it from the first
                    // matrix; existing formatting is kept.
                    if (Observation.NumericalFormatting == null)
                    {
                        UpdateNumericalFormatting(_AssayMatrices[0].NumericalFormatting);
                    }
                }
            }

            // Rules are in place before the first property assignments below.
            AddValidationRules();
            Name = observation.Name;
            Expression = observation.Expression;
            Matrix = observation.Matrix;

            // Matrix text "3" gives index 2; zero, negative or non-numeric text leaves the index
            // at 0. The field is set directly, so the setter's formatting copy does not run.
            int x;
            if (int.TryParse(observation.Matrix, out x))
            {
                if (x > 0)
                {
                    _SelectedMatrixNameIndex = x - 1;
                }
            }
            
            // Default when SD limits are absent or are neither 2 nor 3, so 1.5 is shown as "1".
            SelectedLeveyJenningsLimit = "1";

            if (observation.SDLimitsSpecified)
            {
                // Limits keeps the exact value formatted in the current culture, such as 2.5,
                // which double.TryParse later reads back in that same culture.
                Limits = observation.SDLimitsSpecified ? observation.SDLimits.ToString(CultureInfo.CurrentCulture) : string.Empty;

                if(observation.SDLimits.Equals(2.0))
                {
                    SelectedLeveyJenningsLimit = "2";
                }

                if (observation.SDLimits.Equals(3.0))
                {
                    SelectedLeveyJenningsLimit = "3";
                }
            }

            // The field already defaults to Table, so setting Table returns early in the setter
            // and IsLeveyJenningsSelected keeps its default of false.
            switch (observation.Output)
            {
                case QualityControlObservationOutput.Table:
                    SelectedOutputType = OutputType.Table;
                    break;
                case QualityControlObservationOutput.CUSUM:
                    SelectedOutputType = OutputType.CUSUM;
                    break;
                case QualityControlObservationOutput.LeveyJennings:
                    SelectedOutputType = OutputType.LeveyJennings;
                    break;
            }

            // Raising the event is all the command does; the removal itself is left to
            // subscribers.
            _RemoveCommand = new RelayCommand(() =>
            {
                if (ObservationRemoving != null)
                {
                    ObservationRemoving(this, EventArgs.Empty);
                }
            });

            // The command starts out removable.
            CanRemove = true;
        }

        public string Expression
        {
            get { return _Expression; }
            set
            {
                _Expression = value;
                RaisePropertyChanged(() => Expression);
            }
        }

        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public string Matrix
        {
            get { return _Matrix; }
            set
            {
                _Matrix = value;
                RaisePropertyChanged(() => Matrix);
            }
        }

        /// <summary>
        /// Assigning a non-negative index indexes the assay matrix list, so that list must be
        /// present and long enough.
        /// </summary>
        public int SelectedMatrixNameIndex
        {
            get { return _SelectedMatrixNameIndex; }
            set
            {
                // Formatting is copied only when the old and new index are both non-negative and
                // differ. Going from 0 to 2 copies matrix 2's formatting, while -1 to 2 or 2 to 2
                // copies nothing; the index is stored and announced in every case.
                if (_SelectedMatrixNameIndex >= 0)
                {
                    if (value >= 0)
                    {
                        if(_SelectedMatrixNameIndex != value)
                        {
                            UpdateNumericalFormatting(_AssayMatrices[value].NumericalFormatting);
                        }
                    }
                }

                _SelectedMatrixNameIndex = value;
                RaisePropertyChanged(() => SelectedMatrixNameIndex);
            }
        }

        public string Limits
        {
            get { return _Limits; }
            set
            {
                _Limits = value;
                RaisePropertyChanged(() => Limits);
            }
        }

        public string SelectedLeveyJenningsLimit
        {
            get { return _SelectedLeveyJenningsLimit; }
            set
            {
                _SelectedLeveyJenningsLimit = value;
                RaisePropertyChanged(() => SelectedLeveyJenningsLimit);
            }
        }

        /// <summary>
        /// A new list on each read; these three strings are the only values GetObservationModel
        /// maps to an SD level.
        /// </summary>
        public IEnumerable<string> LeveyJenningsSdLimits { get { return new List<string>{"1", "2", "3"}; } }

        public bool IsLeveyJenningsSelected
        {
            get { return _IsLeveyJenningsSelected; }
            set
            {
                _IsLeveyJenningsSelected = value;
                RaisePropertyChanged(() => IsLeveyJenningsSelected);
                // Limits is announced again because AreLimitsValid accepts any value while
                // Levey-Jennings is selected.
                RaisePropertyChanged(() => Limits);
            }
        }

        public IEnumerable<OutputType> OutputTypes { get { return _OutputTypes; } }

        public OutputType SelectedOutputType
        {
            get { return _SelectedOutputType; }
            set
            {
                // Equal values return early, so IsLeveyJenningsSelected is recomputed only on an
                // actual change.
                if(_SelectedOutputType == value)
                {
                    return;
                }

                _SelectedOutputType = value;
                IsLeveyJenningsSelected = value == OutputType.LeveyJennings;
                RaisePropertyChanged(() => SelectedOutputType);
            }
        }

        public bool CanRemove
        {
            get { return _CanRemove; }
            set
            {
                _CanRemove = value;
                RaisePropertyChanged(() => CanRemove);
            }
        }
        public QualityControlObservation Observation { get; private set; }

        public RelayCommand RemoveCommand
        {
            get { return _RemoveCommand; }
        }

        /// <summary>
        /// Mutates and returns the same Observation instance, and always marks SD limits as
        /// specified.
        /// </summary>
        public QualityControlObservation GetObservationModel()
        {
            Observation.Expression = Expression;
            Observation.Name = Name;
            // With the combo, index 0 is written as "1"; otherwise the typed Matrix text is used
            // unchanged.
            Observation.Matrix = UseMatrixNamesCombo ? (SelectedMatrixNameIndex + 1).ToString() : Matrix;
            Observation.SDLimitsSpecified = true;

            double d;
            switch (SelectedOutputType)
            {
                case OutputType.Table:
                    Observation.Output = QualityControlObservationOutput.Table;
                    // Unparsable Limits leaves SDLimits at its earlier value, which AreLimitsValid
                    // may already have overwritten.
                    if (double.TryParse(Limits, out d))
                    {
                        Observation.SDLimits = d;
                    }
                    break;
                case OutputType.CUSUM:
                    Observation.Output = QualityControlObservationOutput.CUSUM;
                    if (double.TryParse(Limits, out d))
                    {
                        Observation.SDLimits = d;
                    }
                    break;
                case OutputType.LeveyJennings:
                    Observation.Output = QualityControlObservationOutput.LeveyJennings;
                    // Levey-Jennings ignores Limits and uses the picked level; any other string
                    // keeps the previous SDLimits.
                    switch(SelectedLeveyJenningsLimit)
                    {
                        case "1":
                            Observation.SDLimits = 1.0;
                            break;
                        case "2":
                            Observation.SDLimits = 2.0;
                            break;
                        case "3":
                            Observation.SDLimits = 3.0;
                            break;
                    }
                    break;
            }


            return Observation;
        }

        /// <summary>
        /// Null formatting leaves the observation unchanged; otherwise a new object replaces any
        /// existing formatting, with SignificantFigures kept and every other type mapped to
        /// Decimal.
        /// </summary>
        private void UpdateNumericalFormatting(assayMatrixNumericalFormatting formatting)
        {
            if (formatting != null)
            {
                Observation.NumericalFormatting = new QualityControlObservationNumericalFormatting
                {
                    TypeSpecified = true,
                    Type = formatting.Type == assayMatrixNumericalFormattingType.SignificantFigures ? QualityControlObservationNumericalFormattingType.SignificantFigures : QualityControlObservationNumericalFormattingType.Decimal,
                    PrecisionSpecified = true,
                    Precision = formatting.Precision
                };
            }
        }

        /// <summary>
        /// Each rule pairs a check with its message and is keyed by the property it validates.
        /// </summary>
        private void AddValidationRules()
        {
            AddRule(() => Expression, new List<KeyValuePair<Func<bool>, Func<string>>>
            {
                new KeyValuePair<Func<bool>, Func<string>>(IsExpressionValid, () => "* Please provide a valid observation expression.")
            });

            AddRule(() => Limits, new List<KeyValuePair<Func<bool>, Func<string>>>
            {
                new KeyValuePair<Func<bool>, Func<string>>(AreLimitsValid, () => "* SD ± Limit must be a positive non zero value.")
            });
        }

        private bool IsExpressionValid()
        {
            return !string.IsNullOrEmpty(Expression);
        }

        /// <summary>
        /// A parsable Limits is written into Observation.SDLimits as a side effect of validation.
        /// </summary>
        private bool AreLimitsValid()
        {
            double d;
            if (double.TryParse(Limits, out d))
            {
                Observation.SDLimits = d;
            }

            // A failed parse leaves d at 0, so "0.5" passes while "-1", "0" and "abc" fail, unless
            // Levey-Jennings is selected.
            return IsLeveyJenningsSelected || d > 0.0;
        }
    }
}
