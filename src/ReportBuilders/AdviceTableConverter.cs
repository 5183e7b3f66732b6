/*
 * Turns each advice item with a non-blank message into a styled ReportText element, taking the
 * style from the message type's name. When the table is empty, it emits one placeholder per item
 * instead. Both paths use the same one-based id scheme, so an item's text element and its
 * placeholder get the same id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Reports;
using NormeRex.Data;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace ReportBuilders {
    class AdviceTableConverter : ReportConverterBase<AdviceTableData> {
        protected override IEnumerable<BaseReportElement> BuildElements(AdviceTableData data) {
            if (data.Items == null) {
                yield break;
            }
            // Blank messages are skipped, but the index still counts them, so ids stay tied to
            // item position. For example, items 0 and 2 with item 1 blank give ids Id_1 and Id_3.
            for (var index = 0; index < data.Items.Count; index++) {
                var s = data.Items[index];
                if (string.IsNullOrWhiteSpace(s.Message)) {
                    continue;
                }
                // MergeColumnsForSingleLine is set only when no explicit merge count is given. The
                // colour checks the parsed style variable and is red only for Error.
                yield return new ReportText {
                    Text = new[] { s.Message },
                    Style = Enum.TryParse(s.MessageType.ToString(), out ReportTextStyle style) ? style : ReportTextStyle.Normal,
                    StyleSpecified = true,
                    SheetName = data.SheetName,
                    Id = GetId(data, index),
                    MergeColumnsForSingleLine = !s.MessageMergeColumns.HasValue,
                    MergeColumnsForSingleLineSpecified = !s.MessageMergeColumns.HasValue,
                    MergeColumns = s.MessageMergeColumns ?? 0,
                    MergeColumnsSpecified = s.MessageMergeColumns.HasValue,
                    Link = s.Link,
                    LinkDisplayText = s.LinkDisplayText,
                    IconPosition = s.IconPosition ?? default,
                    IconPositionSpecified = s.IconPosition.HasValue,
                    Colour = style == ReportTextStyle.Error ? "Red" : ReportPrefixes.Black
                };
            }
        }

        protected override IEnumerable<EmptyReportElement> BuildEmptyElements(AdviceTableData data) {
            return data.Items?.Select((s, index) => new EmptyReportElement(GetId(data, index))) ?? Enumerable.Empty<EmptyReportElement>();
        }

        /// <summary>
        /// Ids are one-based, so table id T at index 0 gives T_1.
        /// </summary>
        private string GetId(AdviceTableData data, int index) => $"{data.Id}_{index + 1}";
    }
}
