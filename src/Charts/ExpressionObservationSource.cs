/*
 * Turns an observation setting into measurement results by evaluating expressions against a
 * quality measurement. GetResults first builds an evaluator from the measurement, using the matrix
 * index from the settings. It then gets its entries from GetEntries: one per container, one per
 * sample-type group within each container, or a single entry, depending on EntryPer. Each entry is
 * evaluated into a success or failure result. Setup and evaluation errors come back as failure
 * results rather than exceptions. The evaluator field is set by TryCreateEvaluator and read by
 * every later step, so entries are produced only after it succeeds.
 */
namespace Charts
{
	using System;
	using System.Collections.Generic;
	using NormeRex.Data.Layout;
	using NormeRex.Data.Pmc;
	using NormeRex.Data.Xml;
	using NormeRex.PlugIns.Expressions;
	using NormeRex.PlugIns.Logging;
	using NormeRex.QualityControl;

	internal class ExpressionObservationSource
	{
		private readonly ILog _logger;
		private readonly IQualityMeasurement _measurement;
		private readonly ObservationSettings _observationSettings;
		/// <summary>
		/// Assigned only in TryCreateEvaluator, and stays null until GetResults starts enumerating.
		/// </summary>
		private IContextualEvaluator _evaluator;

		public ExpressionObservationSource(
			ILog logger,
			IQualityMeasurement measurement,
			ObservationSettings? observationSettings
		)
		{
			if (ReferenceEquals(logger, null))
			{
				throw new ArgumentNullException("logger");
			}
			_logger = logger;
			_measurement = measurement ?? throw new ArgumentNullException("measurement");
			_observationSettings = observationSettings ?? throw new ArgumentNullException("observationSettings");
		}

		private ILog Logger
		{
			get { return _logger; }
		}

		private IQualityMeasurement Measurement
		{
			get { return _measurement; }
		}

		private ObservationSettings ObservationSettings
		{
			get { return _observationSettings; }
		}

		/// <summary>
		/// This is a lazy iterator, so nothing runs, not even evaluator creation, until the caller
		/// enumerates. An unsupported or failing measurement yields exactly one failure result and
		/// stops.
		/// </summary>
		public IEnumerable<MeasurementResult> GetResults()
		{
			if (!TryCreateEvaluator())
			{
				yield return Failure("This measurement file does not support expressions.");
				yield break;
			}

			foreach (ObservationEntry entry in GetEntries())
			{
				yield return Evaluate(entry);
			}
		}

		private bool TryCreateEvaluator()
		{
			if (!Measurement.IsExpressionSupported)
			{
				return false;
			}
			try
			{
				_evaluator = Measurement.GetEvaluator(1, GetMatrixIndex());
				return true;
			}
			catch (Exception ex)
			{
				// The exception is only logged at debug level, and the caller reports the generic
				// unsupported-expressions failure.
				Logger.Debug("Failed to create an evaluator for `" + Measurement.Name + "`.", ex);
				return false;
			}
		}

		private int GetMatrixIndex()
		{
			// Falls back to 1 when Matrix is null or not an integer. For example, "3" gives 3 and
			// "abc" gives 1, while zero or negative numbers parse and pass through unchanged.
			return (!int.TryParse(ObservationSettings.Matrix, out var result)) ? 1 : result;
		}

		private IEnumerable<ObservationEntry> GetEntries()
		{
			// Any EntryPer other than Study or Assay gives one entry, evaluated at container index
			// 0.
			switch (ObservationSettings.EntryPer)
			{
			case EntryPerEnumeration.Study:
				return GetContainerEntries(GetStudyEntries);
			case EntryPerEnumeration.Assay:
				return GetContainerEntries(GetSampleTypeEntries);
			default:
				return ObservationEntry.ForExpression(ObservationSettings.Expression).AsSequence();
			}
		}

		private IEnumerable<ObservationEntry> GetContainerEntries(Func<int, IEnumerable<ObservationEntry>> entriesSelector)
		{
			Containers<double>? pmc = _evaluator.Pmc;
			// A null Pmc makes the lifted comparison false, so missing containers and zero
			// containers both yield a single error entry instead of an empty sequence.
			if (pmc?.NumContainers >= 1)
			{
				for (int i = 0; i < _evaluator.Pmc?.NumContainers; i++)
				{
					foreach (ObservationEntry item in entriesSelector(i))
					{
						yield return item;
					}
				}
			}
			else
			{
				yield return ObservationEntry.ForError("The data containers are not available for `" + Measurement.Name + "`.");
			}
		}

		private IEnumerable<ObservationEntry> GetSampleTypeEntries(int containerIndex)
		{
			string? expression = ObservationSettings.Expression;
			SampleType sampleType = _evaluator.Layout.TryFindSampleTypeByName(expression);
			if (sampleType == null)
			{
				yield return ObservationEntry.ForError("The `" + expression + "` sample type has not been found.");
				yield break;
			}
			int numGroupsOfTypeId = _evaluator.Layout.GetCorrespondingContainer(containerIndex).NumGroupsOfTypeId(sampleType.Id);
			for (int i = 0; i < numGroupsOfTypeId; i++)
			{
				// Group expressions get a 1-based number appended: "Std" with three groups yields
				// "Std1", "Std2" and "Std3". A container with no groups of that type contributes
				// no entries.
				string expression2 = $"{expression}{i + 1}";
				yield return ObservationEntry.ForExpression(expression2, containerIndex);
			}
		}

		private MeasurementResult Evaluate(ObservationEntry entry)
		{
			if (!entry.IsValid)
			{
				return Failure(entry.ErrorMessage);
			}
			try
			{
				string text = _evaluator.ForContainer(entry.ZContainerIndex).TryEvaluateInCurrentCulture(entry.Expression, out var value);
				// A non-empty string from the evaluator is its error message, while null or empty
				// means value holds the result.
				return (!string.IsNullOrEmpty(text)) ? Failure(text) : Success(value);
			}
			catch (Exception ex)
			{
				Logger.Debug($"Failed to evaluate the observation expression `{entry.Expression}` for `{Measurement.Name}`.", ex);
				// The exception becomes a failure result carrying its message, so one bad
				// expression does not stop the remaining entries from being evaluated.
				return Failure(ex.Message);
			}
		}

		private MeasurementResult Success(double value)
		{
			return MeasurementResult.Success(Measurement, value);
		}

		private MeasurementResult Failure(string message)
		{
			return MeasurementResult.Failure(Measurement, message);
		}

		private IEnumerable<ObservationEntry> GetStudyEntries(int containerIndex)
		{
			return ObservationEntry.ForExpression(ObservationSettings.Expression, containerIndex).AsSequence();
		}

		/// <summary>
		/// Holds either a valid expression tied to a container index or an error message. Error
		/// entries carry container 0 and no expression, so Evaluate checks IsValid before reading
		/// Expression.
		/// </summary>
		private class ObservationEntry
		{
			private readonly bool _isValid;

			private readonly string? _expression;

			private readonly int _zContainerIndex;

			private readonly string? _errorMessage;

			public bool IsValid => _isValid;

			public string? Expression => _expression;

			public int ZContainerIndex => _zContainerIndex;

			public string? ErrorMessage => _errorMessage;

			private ObservationEntry(bool isValid, string? expression = null, int containerIndex = 0, string? errorMessage = null)
			{
				_isValid = isValid;
				_expression = expression;
				_zContainerIndex = containerIndex;
				_errorMessage = errorMessage;
			}

			public static ObservationEntry ForExpression(string? expression, int containerIndex = 0)
			{
				return new ObservationEntry(true, expression, containerIndex);
			}

			public static ObservationEntry ForError(string errorMessage)
			{
				return new ObservationEntry(false, null, 0, errorMessage);
			}

			/// <summary>
			/// Wraps this entry in a one-element sequence so a single entry fits where a sequence
			/// of entries is expected.
			/// </summary>
			public IEnumerable<ObservationEntry> AsSequence()
			{
				yield return this;
			}
		}
	}
}
