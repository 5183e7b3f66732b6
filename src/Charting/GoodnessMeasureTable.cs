/*
 * Builds a two-column "Goodness Measures" table from the fitted result of a transform curve fit,
 * with one row per measure whose value is finite. The base report is given the fit and calls back
 * here to decide whether to show the table, which columns to use and which items to list. GetItems
 * reads GoodnessMeasures without a null check, so it relies on the guard in IsReportEnabled.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.CurveFits.Data;
using NormeRex.PlugIns.Fitting;

namespace Charting
{
	internal class GoodnessMeasureTable : CurveFitTableReport<NormeRex.CurveFits.Data.GoodnessMeasure>
	{
		protected override string TableHeader => "Goodness Measures";

		public GoodnessMeasureTable(ITransformCurveFit transformCurveFit) : base(transformCurveFit)
		{
		}

		#region Instance Members

		protected override bool IsReportEnabled()
		{
			// A missing FittedResult, a null list or an empty list all disable the report; a list
			// holding only NaN values still enables it but gives no rows.
			return TransformCurveFit.FittedResult?.GoodnessMeasures != null && TransformCurveFit.FittedResult.GoodnessMeasures.Any();
		}

		protected override IEnumerable<IFitTableColumn<NormeRex.CurveFits.Data.GoodnessMeasure>> GetColumns()
		{
			yield return new GoodnessMeasureNameColumn();
			yield return new GoodnessMeasureValueColumn();
		}

		protected override IEnumerable<NormeRex.CurveFits.Data.GoodnessMeasure> GetItems()
		{
			foreach (var goodnessMeasure in TransformCurveFit.FittedResult.GoodnessMeasures)
			{
				// NaN and both infinities are dropped, so a measure of 0.98 is listed while one of
				// NaN or +Infinity is left out.
				if (double.IsNaN(goodnessMeasure.Value) || double.IsInfinity(goodnessMeasure.Value))
				{
					continue;
				}

				yield return goodnessMeasure;
			}
		}

		#endregion

		#region  GoodnessMeasureNameColumn 

		private class GoodnessMeasureNameColumn : FitTableStringColumnBase<NormeRex.CurveFits.Data.GoodnessMeasure>
		{
			public override string Header => HeaderText;

			private const string HeaderText = "Goodness Measure";

			public GoodnessMeasureNameColumn()
			{
			}

			/// <summary>
			/// The name column shows the measure's ShortName as it stands.
			/// </summary>
			protected override string GetData(NormeRex.CurveFits.Data.GoodnessMeasure goodnessMeasure)
			{
				return goodnessMeasure.ShortName;
			}
		}

		#endregion

		#region  GoodnessMeasureValueColumn 

		private class GoodnessMeasureValueColumn : FitTableDoubleColumnBase<NormeRex.CurveFits.Data.GoodnessMeasure>
		{
			public override string Header => "Value";

			public GoodnessMeasureValueColumn()
			{
			}

			/// <summary>
			/// Returns the raw double, and the double column base handles how it is shown.
			/// </summary>
			protected override double GetData(NormeRex.CurveFits.Data.GoodnessMeasure goodnessMeasure)
			{
				return goodnessMeasure.Value;
			}
		}

		#endregion
	}
}
