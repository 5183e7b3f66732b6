/*
 * Holds values produced by transforms and evaluations for later use. Numeric variables sit in an
 * observable collection that EvaluatorProvider watches and feeds into its expressions, and string
 * values are kept by transform, container and matrix index.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NormeRex.MatrixTransform.Analysis
{
	public class TransformOutputData
	{
		/// <summary>
		/// EvaluatorProvider subscribes to this collection instance, so replacing it through the
		/// setter leaves those handlers on the old instance.
		/// </summary>
		internal ObservableCollection<TransformOutputVariable> TransformOutputVariables { get; set; }
			= new ObservableCollection<TransformOutputVariable>();

		internal List<TransformOutputValue> TransformOutputValues { get; set; }
			= new List<TransformOutputValue>();

		internal class TransformOutputVariable
		{
			internal int ContainerIndex { get; set; }
			internal string ReferenceName { get; set; }
			internal double Value { get; set; }
			internal int MatrixIndex { get; set; }

			/// <summary>
			/// Reference names take the form TOV{transformIndex}.{name}; for example, transform 2
			/// with name "slope" gives "TOV2.slope".
			/// </summary>
			internal static TransformOutputVariable Create(string name, double value, int transformIndex, int containerIndex, int matrixIndex)
			{
				return new TransformOutputVariable
				{
					ContainerIndex = containerIndex,
					ReferenceName = $"TOV{transformIndex}.{name}",
					Value = value,
					MatrixIndex = matrixIndex
				};
			}

			/// <summary>
			/// Evaluation outputs are named EVAL{evaluationIndex}.{name} and carry MatrixIndex -1.
			/// </summary>
			internal static TransformOutputVariable CreateEvaluationOutput(string name, double value, int evaluationIndex, int containerIndex)
			{
				return new TransformOutputVariable
				{
					ContainerIndex = containerIndex,
					ReferenceName = $"EVAL{evaluationIndex}.{name}",
					Value = value,
					MatrixIndex = -1
				};
			}
		}

		internal class TransformOutputValue
		{
			public TransformOutputValue(int transformIndex, int containerIndex, int matrixIndex, string name, string value)
			{
				ContainerIndex = containerIndex;
				MatrixIndex = matrixIndex;
				TransformIndex = transformIndex;
				Name = name;
				Value = value;
			}

			internal int ContainerIndex { get; set; }
			internal int MatrixIndex { get; set; }
			internal int TransformIndex { get; set; }
			internal string Name { get; set; }
			internal string Value { get; set; }
		}
	}
}
