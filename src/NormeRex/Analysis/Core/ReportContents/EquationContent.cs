/*
 * Holds what a report needs to show a fitted equation: the result ID, curve fit result, equation
 * type and fit method, all fixed at construction. It also carries an optional Float flag and the
 * IReportContent numbers, which callers set afterwards.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Fitting;

namespace NormeRex.Analysis.Core.ReportContents
{
	/// <summary>
	/// Defines an equation and a fit for the content of a result.
	/// </summary>
	public class EquationContent : IReportContent
	{
		private readonly EquationType _type;
		private readonly FitMethod _equation;

		private readonly TransformCurveFitResult _fitResult;
		/// <summary>
		/// Null means the flag is unset. This class only stores the value and never reads or
		/// derives it.
		/// </summary>
		private bool? _float;

		public EquationContent(string id, TransformCurveFitResult fitResult, EquationType equationType,
			FitMethod equation)
		{
			ID = id;
			_fitResult = fitResult;
			_type = equationType;
			_equation = equation;
		}

		public EquationType EquationType
		{
			get { return _type; }
		}

		public FitMethod Equation
		{
			get { return _equation;	}
		}

		public TransformCurveFitResult FitResult
		{
			get { return _fitResult; }
		}

		public bool? Float
		{
			get
			{
				return _float;
			}
			set
			{
				_float = value;
			}
		}

		#region IReportContent Members

		public int UTransformNumber { get; set; }

		public int ZPlateIndex { get; set; }

		public string ID { get; set; }
		#endregion
	}
}
