/*
 * Turns each advice item into one report text line through an iterator, so nothing is built until
 * the result is enumerated. Each line's style comes from the name of the item's message type. Its
 * merging is either a fixed column count or single-line merge.
 */
using System;
using System.Collections.Generic;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using Unity;

namespace NormeRex.Data.ReportConverter
{
    public class AdviceTableConverter : ReportDataConverterBase<AdviceTableData>
    {
        public AdviceTableConverter(IUnityContainer container) : base(container)
        {
        }

        public override IEnumerable<BaseReportElement> Convert(AdviceTableData data)
        {
            // Ids number items from one, so table "A" gives "A_1", "A_2" and so on.
            for (int i = 0; i < data.Items.Count; ++i)
            {
                var dataItem = data.Items[i];
                // The message type's name is parsed into a report style, falling back to Normal,
                // and the colour is red only when that parse gives Error. A null merge count turns
                // on single-line merging instead, so only one of the two merge settings is marked
                // specified.
                yield return new ReportText
                {
                    Text = new[] { dataItem.Message },
                    Style = Enum.TryParse(dataItem.MessageType.ToString(), out ReportTextStyle reportTextStyle) ? reportTextStyle : ReportTextStyle.Normal,
                    StyleSpecified = true,
                    SheetName = data.SheetName,
                    Id = $"{data.Id}_{i + 1}",
                    MergeColumnsForSingleLine = !dataItem.MessageMergeColumns.HasValue,
                    MergeColumnsForSingleLineSpecified = !dataItem.MessageMergeColumns.HasValue,
                    MergeColumns = dataItem.MessageMergeColumns.GetValueOrDefault(),
                    MergeColumnsSpecified = dataItem.MessageMergeColumns != null,
                    Link = dataItem.Link,
                    LinkDisplayText = dataItem.LinkDisplayText,
                    IconPosition = dataItem.IconPosition.GetValueOrDefault(),
                    IconPositionSpecified = dataItem.IconPosition != null,
                    Colour = reportTextStyle == ReportTextStyle.Error ? "Red" : "Black"
                };
            }
        }
    }
}
