/*
 * Reduces one position's XY data to the sum of its Y values, and fills that position's chart with
 * point series, a description and movable X axes. CalcData splits the points by their IsUsed and
 * IsFlagged states and sums Y over the used, unflagged ones. It then logs the total and hands the
 * split lists to AddDataToAnalysisControl before returning the sum.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Expressions;
using NormeRex.Data.Helpers;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.Data.Xml.TransformAnalysis.ExceptionWarningTypes;
using NormeRex.MatrixTransform.Analysis.Helpers;

namespace NormeRex.MatrixTransform.Analysis.Transforms.XYInputTransforms
{
    public class XYReductionTotal : XYReductionBase
    {
        public XYReductionTotal(MatrixTransformAnalysisTransformsTransform transform, Layout layoutDetails)
            : base(transform, layoutDetails)
        {
        }

        protected override double? CalcData(List<DataPoint> allDataPoints, string position)
        {
            // The points are split three ways: unused points are drawn as not used, all used
            // points (flagged ones included) are drawn as used, and only used, unflagged points
            // count toward the total.
            var dataPoints = allDataPoints.Where(x => !x.IsUsed).ToList();
            var usedPoints = allDataPoints.Where(x => x.IsUsed && !x.IsFlagged).ToList();
            var allUsedPointsInPosition = allDataPoints.Where(x => x.IsUsed).ToList();
            var zSeriesNum = GetPositionById(position, LayoutDetails.Width);
            // With no used, unflagged points the sum is zero; for example, Y values 2 and 3 plus a
            // flagged 10 give 5.
            var res = usedPoints.Sum(x => x.Y);
            Logger.WriteCalculationLog(string.Format("Position {0} Total = {1}.", position, res), Logger.AnalysisLoggerLevel.Summary);
            AddDataToAnalysisControl(allUsedPointsInPosition, dataPoints, res, position, zSeriesNum);
            return res;
        }

        protected override bool ValidateTransformSettings()
        {
            return ValidateEvaluatorAndSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsXYReductionTotal>();
        }

        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return GetAnalysisControl(id, "Total", "Position", true);
        }

        private void AddDataToAnalysisControl(List<DataPoint> usedPoints, List<DataPoint> unusedPoints, double? resPoint, string position, int zSeriesNum)
        {
            AddSeriesForPosition(usedPoints, position, PointType.Used, zSeriesNum, 0);
            AddSeriesForPosition(unusedPoints, position, PointType.NotUsed, zSeriesNum, 0);
            // Only the description depends on there being a result; the series and both axes are
            // added either way.
            if (resPoint != null)
                AddDescription(position, string.Format("Total is [[{0}]]", FormatValueAsOutputMatxix(resPoint.Value)));
            AddXMovableAxis(position, XMin, zSeriesNum, true);
            AddXMovableAxis(position, XMax, zSeriesNum, false);
        }
    }
}
