/*
 * Carries an evaluation context made of a container index, a matrix index, a position index, a
 * numeric-field flag and a list of named variables. Each For and With method leaves the current
 * instance unchanged: it clones through the subclass's CreateEvaluator, copies all of this state,
 * alters one part and returns the copy, so contexts can be chained and shared. Indices are stored
 * one-based (U), and the zero-based (Z) forms are derived by subtracting one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Expressions;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Expressions;

namespace AnalysisEvaluation
{
	internal abstract class ContextualEvaluatorBase : MarshalByRefObject, IContextualEvaluator
	{
		/// <summary>
		/// -1 is the starting value and the one ForAllContainers restores; ForContainer(2) stores 3
		/// here.
		/// </summary>
		private int containerIndex = -1;
		private int matrixIndex = -1;
		private bool isFieldNumeric;
		/// <summary>
		/// Starts at 0, so before ForPosition is called ZPositionIndex reads -1.
		/// </summary>
		private int positionIndex;
		/// <summary>
		/// Only ever appended to: adding a name that is already present keeps both entries.
		/// </summary>
		private readonly List<EvaluatorVariable> variableList = new List<EvaluatorVariable>();

		public abstract Layout Layout { get; }

		public abstract Containers<double> Pmc { get; }

		public abstract FieldContainers FieldContainers { get; }

		public abstract SupportedMeasurements SupportedMeasurements { get; }

		/// <summary>
		/// Derived rather than stored: with UContainerIndex at -1 (all containers) this gives -2.
		/// </summary>
		public int ZContainerIndex
		{
			get
			{
				return UContainerIndex - 1;
			}
		}

		public int UContainerIndex
		{
			get
			{
				return containerIndex;
			}
			private set
			{
				containerIndex = value;
			}
		}

		public int ZMatrixIndex
		{
			get
			{
				return UMatrixIndex - 1;
			}
		}

		public int UMatrixIndex
		{
			get
			{
				return matrixIndex;
			}
			private set
			{
				matrixIndex = value;
			}
		}

		public bool IsFieldNumeric
		{
			get
			{
				return isFieldNumeric;
			}
			private set
			{
				isFieldNumeric = value;
			}
		}

		public int ZPositionIndex
		{
			get
			{
				return UPositionIndex - 1;
			}
		}

		public int UPositionIndex
		{
			get
			{
				return positionIndex;
			}
			private set
			{
				positionIndex = value;
			}
		}

		public IReadOnlyCollection<EvaluatorVariable> Variables
		{
			get
			{
				return variableList;
			}
		}

		public abstract bool TryEvalSampleGroup(string expression, out double result);

		public abstract string TryEvaluateInCurrentCulture(string expression, out double result);

		public abstract string Evaluate(string expression, out double result);

		public abstract string Evaluate(IExpandedExpression
			expandedExpression, out double result);

		public abstract bool TryEvaluateAsString(string expression, out string result);

		public abstract IExpandedExpression ExpandExpression(string expression);

		public abstract string ExpandLayoutExpressions(string expression);

		protected abstract ContextualEvaluatorBase CreateEvaluator();

		/// <summary>
		/// The subclass supplies a bare instance. The variable list is a new list holding the same
		/// entries, so later additions to the clone do not reach this one.
		/// </summary>
		private ContextualEvaluatorBase
			Clone()
		{
			ContextualEvaluatorBase evaluator = CreateEvaluator();
			evaluator.UContainerIndex = UContainerIndex;
			evaluator.UMatrixIndex = UMatrixIndex;
			evaluator.IsFieldNumeric = IsFieldNumeric;
			evaluator.UPositionIndex = UPositionIndex;
			evaluator.variableList.AddRange(variableList);

			return evaluator;
		}

		public IContextualEvaluator ForContainer(int zContainerIndex)
		{
			ContextualEvaluatorBase evaluator = Clone();
			evaluator.UContainerIndex = zContainerIndex + 1;

			return evaluator;
		}

		public IContextualEvaluator ForAllContainers()
		{
			ContextualEvaluatorBase evaluator = Clone();
			evaluator.UContainerIndex = -1;

			return evaluator;
		}

		/// <summary>
		/// IsFieldNumeric is true only when fieldType equals MatrixFieldType.Numeric; any other
		/// type clears a flag inherited from the source.
		/// </summary>
		public IContextualEvaluator ForMatrix(int zMatrixIndex, MatrixFieldType fieldType = default(MatrixFieldType))
		{
			ContextualEvaluatorBase evaluator = Clone();
			evaluator.UMatrixIndex = zMatrixIndex + 1;
			evaluator.IsFieldNumeric = MatrixFieldType.Numeric == fieldType;

			return
				evaluator;
		}

		public IContextualEvaluator ForPosition(int zPositionIndex)
		{
			ContextualEvaluatorBase evaluator = Clone();
			evaluator.UPositionIndex = zPositionIndex + 1;

			return evaluator;
		}

		public IContextualEvaluator WithVar(string name, double value, bool isFlagged = false)
		{
			ContextualEvaluatorBase evaluator = Clone();
			evaluator.variableList.Add(new EvaluatorVariable(name, value, isFlagged));

			return evaluator;
		}

		public IContextualEvaluator WithVar(string
			name, NormeRex.PlugIns.Expressions.Variable variable)
		{
			return WithVar(name, variable.Value, variable.IsFlagged);
		}

		public IContextualEvaluator WithVars(IEnumerable<KeyValuePair<string, double>> variables)
		{
			// Each plain value becomes an unflagged Variable; ToDictionary throws
			// ArgumentException if the input repeats a key.
			var converted = variables.ToDictionary(pair => pair.Key,
				pair => new
					Variable(pair.Value, false));

			return WithVars(converted);
		}

		public IContextualEvaluator WithVars(IEnumerable<KeyValuePair<string, Variable>> variables)
		{
			ContextualEvaluatorBase
				evaluator = Clone();
			// Select is lazy, but AddRange enumerates it at once, so the input is read before this
			// method returns.
			IEnumerable<EvaluatorVariable> evaluatorVariables = variables.Select(pair => new EvaluatorVariable(pair.Key, pair.Value.Value, pair.Value.IsFlagged));
			evaluator.variableList.AddRange(evaluatorVariables);

			return evaluator;
		}
	}
}
