/*
 * Computes each position's output by evaluating a user expression on every used, unflagged input
 * point, with that point's Y value bound to the variable "y". Each successful result is written
 * into the output matrix at the point's slot and kept as a new calculated point. Points that fail
 * are only logged. If at least one point succeeded, the position's points are split into used and
 * unused sets and charted as input, excluded and calculated series, along with XMin and XMax
 * series.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core;
using NormeRex.Analysis.Transforms;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace Charting
{

   /// <summary>
   /// Implementation of a transform based on an Expression, with a XYRanged input (mixing two types of points)
   /// </summary>
   internal sealed class ExpressionTransform : XYPositionTransformBase2<TransformSettingsXYExpression>
   {

      /// <summary>
      /// Used both as the default expression and as the variable name bound to each point's Y
      /// value.
      /// </summary>
      private const string kDefaultExpression = "y";

      /// <summary>
      /// Expression to evaluate; defaults to the input y value.
      /// </summary>
      private string Expression
      {
         // A null or empty setting falls back to "y", which returns every input value unchanged.
         get { return string.IsNullOrEmpty(this.TransformSettings.Expression) ? kDefaultExpression : this.TransformSettings.Expression; }
      }

      /// <summary>
      /// Initializes a new instance of this class.
      /// </summary>
      public ExpressionTransform(Transform transform, ITransformContext context)
         : base(transform, context)
      {
      }

      protected override void ApplyReduction(IMatrix<double> outputMatrix, int position, IReadOnlyList<XYDataPoint> inputPoints)
      {
         // Unused or flagged points are skipped, so their output cells are never updated here.
         var currentOutInPointList = inputPoints.Where(p => p.IsUsed && !p.IsFlagged).ToArray(); // used, unflagged input points
         var newCalculatedInputPoints = new List<XYDataPoint>();
         foreach (XYDataPoint point in currentOutInPointList)
         {
            // A new evaluator is requested per point; an empty error string means the evaluation
            // succeeded.
            var expressionError = GetEvaluator().WithVar(kDefaultExpression, point.Y, false).TryEvaluateInCurrentCulture(this.Expression, out var newValue);
            if (string.IsNullOrEmpty(expressionError))
            {
               // Point indices are offset by one from matrix slots, e.g. point Index 3 updates
               // slot 2.
               outputMatrix.UpdatePointInKineticPosition(position, (point.Index - 1), point.X, newValue, false);
               newCalculatedInputPoints.Add(new XYDataPoint(point.Index, point.X, newValue, true, false));

               this.CurrentLog.Write($"Input point {point.Index} with value y = {point.Y}, " + $"calculated '{this.Expression}' = {(string.IsNullOrEmpty(expressionError) ? newValue : expressionError)}", CalculationLogLevel.Detailed);
            }
            else
            {
               // There were errors
               this.CurrentLog.Write($"Input point value y = {point.Y}, expression {this.Expression} could not be evaluated. " + $"The point {point.Index} is flagged. {expressionError}", CalculationLogLevel.Summary);
            }
         }
         this.CurrentLog.Write("Position calculated", CalculationLogLevel.Detailed);

         // When no point evaluated successfully, no chart series or extreme series are added for
         // this position.
         if (newCalculatedInputPoints.Count <= 0)
         {
            return;
         }
         
         // Unlike the evaluation list, these split only on IsUsed, so used but flagged points
         // still appear in the input series.
         var inputPoints1 = inputPoints.Where(p => !p.IsUsed).ToList();
         var inputPoints2 = inputPoints.Where(p => p.IsUsed).ToList();
         var wellId = LayoutDetails.GetPositionId(position);
         CreateOutputData(inputPoints2, newCalculatedInputPoints, inputPoints1, wellId, position);
      }

      /// <summary>
      /// Iterates the transform settings, followed by the expression.
      /// </summary>
      protected override IEnumerable<string> EnumerateTransformSettings()
      {
         foreach (var tt in base.EnumerateTransformSettings())
         {
            yield return tt;
         }

         // Reports the effective expression, so an unset setting is shown as "y".
         yield return $"Expression: {this.Expression}";
      }

      public override AnalysisControl CreateAnalysisControl(string id)
      {
         return BuildAnalysisControl(id, "Expression", "Position", true);
      }

      private void CreateOutputData(List<XYDataPoint> usedPoints, List<XYDataPoint> calculatedPoints, List<XYDataPoint> unusedPoints, string wellId, int position)
      {
         // Chart input values
         if (TransformSettings.ChartIncludeInput)
         {
            // Input and excluded series are drawn at the input matrix's Z index, while calculated
            // points use the output matrix's Z index.
            AddFlaggableSeries(usedPoints, wellId, PointType.Input, position, InputMatrix.ZIndex);
            AddAnnotation(usedPoints.FirstOrDefault(), wellId, "Input", PointType.Input);

            AddFlaggableSeries(unusedPoints, wellId, PointType.Excluded, position, InputMatrix.ZIndex);
            AddAnnotation(unusedPoints.FirstOrDefault(), wellId, excludedLabel, PointType.Excluded);
         }
         // Chart output values
         AddFlaggableSeries(calculatedPoints, wellId, PointType.Calculated, position, OutputMatrix.ZIndex);
         AddAnnotation(calculatedPoints.FirstOrDefault(), wellId, "Calculated", PointType.Calculated);

         // Extreme series for the XMin and XMax bounds are added whether or not input charting is
         // enabled.
         AddExtremeSeries(wellId, XMin, position, true);
         AddExtremeSeries(wellId, XMax, position, false);
      }
   }

}
