/*
 * Backs the wizard's editor for one observation's settings. The constructor takes a copy of the
 * given settings through ModelSerializer.Clone, registers validation rules, then fills the
 * bindable properties from that copy: the stored expression is turned into its current form and a
 * stored matrix number into a zero-based list index. The selected output type decides which limit
 * the user edits. ControlChart and LeveyJennings use a pick from a fixed list of
 * standard-deviation counts, and every other type uses the free Limits value. Changing the type
 * raises change notices and then SelectedOutputTypeChanged. GetObservationModel writes the edited
 * values back into the copy and returns a clone of it.
 */
using GalaSoft.MvvmLight;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.QualityControl.Wizard.Models;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using OutputType = NormeRex.Data.Xml.ObservationOutput;

namespace NormeRex.Desktop.QualityControl.Wizard.ViewModels
{
	public class ObservationViewModel : DataValidationViewModel
	{
		public ObservationViewModel(IDependencyContainer container, ObservationSettings observation, List<Matrix> assayMatrices = null) : base(container)
		{
			// Later writes go to this copy and never to the passed-in argument.
			Observation = ModelSerializer.Clone(observation);
			_assayMatrices = assayMatrices;

			InitializeValidationRules();
			InitializeObservation();
		}

		#region Private fields

		private readonly List<Matrix> _assayMatrices;
		private string _expression;
		private string _name;
		private string _matrix;
		private int _selectedMatrixNameIndex;
		private double _limits;
		private StandardDeviationLimit _selectedStandardDeviationLimit;
		private bool _isStandardDeviationLimitsAvailable;
		private OutputType _selectedOutputType;
		private string _targetExpression;
		private string _chartTitle;

		#endregion

		#region Static methods

		/// <summary>
		/// The "1" entry at index 1 is the default pick; a value of 0.0 stands for no limit.
		/// </summary>
		private static readonly IReadOnlyList<StandardDeviationLimit> _standardDeviationLimits = new List<StandardDeviationLimit>
		{
			new StandardDeviationLimit(name: "(No limit)", value: 0.0),
			new StandardDeviationLimit(name: "1", value: 1.0),
			new StandardDeviationLimit(name: "2", value: 2.0),
			new StandardDeviationLimit(name: "3", value: 3.0)
		};

		/// <summary>
		/// Holds every value of the output enum, in the order Enum.GetValues gives them, which is
		/// by underlying value.
		/// </summary>
		private static readonly IReadOnlyList<OutputType> _outputTypes = Enum
			.GetValues(typeof(OutputType))
			.OfType<OutputType>()
			.ToList();

		#endregion

		#region Public properties

		private ObservationSettings Observation { get; }

		public IEnumerable<Matrix> AssayMatrices => _assayMatrices;

		public string Expression
		{
			get => _expression;
			set
			{
				_expression = value;
				RaisePropertyChanged(() => Expression);
			}
		}

		public string Name
		{
			get => _name;
			set
			{
				_name = value;
				RaisePropertyChanged(() => Name);
			}
		}

		public string Matrix
		{
			get => _matrix;
			set
			{
				_matrix = value;
				RaisePropertyChanged(() => Matrix);
			}
		}

		// Matrix is a string property, but in some cases it keeps index of an AssayMatrix in DB.
		// Here is UI element that binds to that index directly.
		public int SelectedMatrixNameIndex
		{
			get => _selectedMatrixNameIndex;
			set
			{
				_selectedMatrixNameIndex = value;
				RaisePropertyChanged(() => SelectedMatrixNameIndex);
			}
		}

		// Despite SDLimits is 'Double' type, in some cases it may be treated as number of standard deviations and thus it needs
		// a fixed set of values.
		public Double Limits
		{
			get => _limits;
			set
			{
				_limits = value;
				RaisePropertyChanged(() => Limits);
			}
		}

		public StandardDeviationLimit SelectedStandardDeviationLimit
		{
			get => _selectedStandardDeviationLimit;
			set
			{
				_selectedStandardDeviationLimit = value;
				RaisePropertyChanged(() => SelectedStandardDeviationLimit);
			}
		}

		public IReadOnlyList<StandardDeviationLimit> StandardDeviationLimits => _standardDeviationLimits;

		public bool IsStandardDeviationLimitsAvailable
		{
			get => _isStandardDeviationLimitsAvailable;
			// Also announces Limits, because the Limits validation rule depends on this flag.
			private set
			{
				_isStandardDeviationLimitsAvailable = value;
				RaisePropertyChanged(() => IsStandardDeviationLimitsAvailable);
				RaisePropertyChanged(() => Limits);
			}
		}

		public IEnumerable<OutputType> OutputTypes => _outputTypes;

		public OutputType SelectedOutputType
		{
			get => _selectedOutputType;
			set
			{
				if (_selectedOutputType == value)
				{
					return;
				}

				_selectedOutputType = value;
				IsStandardDeviationLimitsAvailable = IsStandardDeviationLimitsApplicable(value);
				RaisePropertyChanged(() => SelectedOutputType);
				RaisePropertyChanged(() => IsTargetExpressionAvailable);
				RaisePropertyChanged(() => IsChartTitleAvailable);

				// Raised last, after every dependent property has been announced.
				SelectedOutputTypeChanged?.Invoke();
			}
		}

		public event Action SelectedOutputTypeChanged;

		/// <summary>
		/// Set without a change notice; GetObservationModel copies it into Target.
		/// </summary>
		public string TargetExpression
		{
			get => _targetExpression;
			set
			{
				_targetExpression = value;
			}
		}

		public bool IsTargetExpressionAvailable
		{
			get
			{
				return SelectedOutputType == OutputType.ControlChart;
			}
		}

		public string ChartTitle
		{
			get => _chartTitle;
			set
			{
				// Set without a change notice; GetObservationModel copies it into ChartTitle.
				_chartTitle = value;
			}
		}

		public bool IsChartTitleAvailable
		{
			get
			{
				// Only the three chart outputs take a title; every other output type hides it.
				switch (SelectedOutputType)
				{
					case OutputType.ControlChart:
					case OutputType.LeveyJennings:
					case OutputType.Cusum:
						return true;
				}

				return false;
			}
		}

		#endregion

		public ObservationSettings GetObservationModel()
		{
			Observation.Expression = TranslateExpressionFromCurrentToInvariant();
			Observation.Name = Name;
			// When assay matrices are present, the matrix is saved as a one-based number, so index
			// 2 is written as "3"; otherwise the free text in Matrix is kept.
			Observation.Matrix = AssayMatrices?.Any() == true ? $"{SelectedMatrixNameIndex + 1}" : Matrix;

			// Uses SelectedMatrixNameIndex to pick the assay matrix whose formatting is stored.
			ApplyNumericalFormatting();

			Observation.SDLimits = GetSDLimits();
			// Always marked as specified, so reopening these settings takes the saved limit
			// instead of the 1.0 default.
			Observation.SDLimitsSpecified = true;
			Observation.Output = SelectedOutputType;
			Observation.Target = TargetExpression;
			Observation.ChartTitle = ChartTitle;

			var observationClone = ModelSerializer.Clone(Observation, false);

			return observationClone;
		}

		#region Private methods

		private void InitializeObservation()
		{
			Name = Observation.Name;
			Expression = TranslateExpressionFromInvariantToCurrent(Observation.Expression);
			Matrix = Observation.Matrix;

			InitializeSelectedMatrixName();
			InitializeSelectedStandardDeviationLimits();

			SelectedOutputType = Observation.Output;
			TargetExpression = Observation.Target;
			ChartTitle = Observation.ChartTitle;
		}

		private void InitializeSelectedMatrixName()
		{
			// Reverses the one-based save: "3" gives index 2, while zero, negative or non-numeric
			// text leaves the index at 0. The field is set directly, without a change notice.
			if (int.TryParse(Observation.Matrix, out var matrixId))
			{
				if (matrixId > 0)
				{
					_selectedMatrixNameIndex = matrixId - 1;
				}
			}
		}

		private void InitializeSelectedStandardDeviationLimits()
		{
			// The "1" entry stays selected when no stored value matches a list entry.
			SelectedStandardDeviationLimit = StandardDeviationLimits[1];

			if (Observation.SDLimitsSpecified)
			{
				Limits = Observation.SDLimits;
				// Uses exact equality. A stored 2.0 selects the "2" entry, while 2.5 keeps "1"
				// selected but still sets Limits to 2.5.
				var match = StandardDeviationLimits.FirstOrDefault(next => next.Value.Equals(Observation.SDLimits));

				if (match != null)
				{
					SelectedStandardDeviationLimit = match;
				}
			}
			else
			{
				// Unspecified limits start at one.
				Limits = 1.0;
			}
		}

		private string TranslateExpressionFromCurrentToInvariant()
		{
			return ExpressionHelper.TranslateFromCurrentToInvariant(Expression);
		}

		private string TranslateExpressionFromInvariantToCurrent(string invariant)
		{
			return ExpressionHelper.TranslateFromInvariantToCurrent(invariant);
		}

		private bool IsStandardDeviationLimitsApplicable(OutputType selectedOutputType)
		{
			return
				selectedOutputType == OutputType.LeveyJennings ||
				selectedOutputType == OutputType.ControlChart;
		}

		private double GetSDLimits()
		{
			// ControlChart and LeveyJennings store the picked SD count, which is 0 for "(No
			// limit)". Cusum and any other defined type store the free Limits value, and an
			// undefined enum value throws.
			switch (SelectedOutputType)
			{
				case OutputType.ControlChart:
				case OutputType.LeveyJennings:
					return SelectedStandardDeviationLimit.Value;

				case OutputType.Cusum:
					return Limits;
			}

			if (Enum.IsDefined(typeof(OutputType), SelectedOutputType))
			{
				return Limits;
			}

			throw new ArgumentOutOfRangeException(nameof(SelectedOutputType));
		}

		private void ApplyNumericalFormatting()
		{
			// Skips when no assay matrices were given or the index is past the end, which leaves
			// NumericalFormatting as it was loaded.
			if (_assayMatrices == null || _assayMatrices.Count <= SelectedMatrixNameIndex)
			{
				return;
			}

			var assayMatrix = _assayMatrices[SelectedMatrixNameIndex];
			var numericalFormatting = assayMatrix.NumericalFormatting;

			Observation.NumericalFormatting = numericalFormatting.ToQc();
		}

		#endregion

		#region Validation

		private void InitializeValidationRules()
		{
			AddRule(
				() => Expression,
				new ValidationRule(() => !string.IsNullOrEmpty(Expression),
					() => "* Please provide a valid observation expression."));

			AddRule(
				() => Limits,
				new ValidationRule(() =>
				{
					// Limits is checked only while the free value is in use; any value above -1E-8
					// passes.
					if (IsStandardDeviationLimitsAvailable == false)
					{
						return Limits > -1E-8;
					}

					return true;
				}, () => "* SD ± Limit must be a positive non zero value."));
		}

		#endregion
	}
}
