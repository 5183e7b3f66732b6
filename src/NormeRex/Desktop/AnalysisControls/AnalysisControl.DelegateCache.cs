using System.Collections.Generic;
using System.Linq;
using Charting;
using NormeRex.Data.Xml;
using NormeRex.Desktop.AnalysisControls.Tags;

namespace NormeRex.Desktop.AnalysisControls
{
    public partial class AnalysisControl
    {
        private sealed partial class DelegateCache
        {
            /// <summary>The one instance whose methods the control passes as delegates.</summary>
            internal static readonly DelegateCache Shared = new DelegateCache();

            /// <summary>Band, fill and span series draw their points in the order given, so no series is sorted by X when one of them is in the chart.</summary>
            internal bool IsSpecialSeriesType(ChartTypeDataSeries series)
            {
                return series.Type == ChartTypeDataSeriesType.Band
                    || series.Type == ChartTypeDataSeriesType.FillPoint
                    || series.Type == ChartTypeDataSeriesType.FillLine
                    || series.Type == ChartTypeDataSeriesType.Span;
            }

            internal bool IsCursorSeries(ErrorBarSeries series)
            {
                return series.IsCursor;
            }

            internal bool HasNoData(ErrorBarSeries series)
            {
                return series.DataSeries == null || series.DataSeries.Count == 0;
            }

            /// <summary>Of two selector lines, the one with the lower first X (the first on a tie).</summary>
            internal ErrorBarSeries MinByFirstX(ErrorBarSeries left, ErrorBarSeries right)
            {
                return DoubleUnbox.Unbox(right.DataSeries.XValues[0]) < DoubleUnbox.Unbox(left.DataSeries.XValues[0]) ? right : left;
            }

            /// <summary>Of two selector lines, the one with the higher first X (the first on a tie).</summary>
            internal ErrorBarSeries MaxByFirstX(ErrorBarSeries left, ErrorBarSeries right)
            {
                return DoubleUnbox.Unbox(right.DataSeries.XValues[0]) > DoubleUnbox.Unbox(left.DataSeries.XValues[0]) ? right : left;
            }

            internal bool HasTag(ChartTypeContent content)
            {
                return !string.IsNullOrEmpty(content.Tag);
            }

            internal IEnumerable<TagValue> GetTagValues(TagKey tagKey)
            {
                return tagKey.Values;
            }
        }
    }
}
