/*
 * Extension methods that let scripts add text items to a report, either at the end or before an
 * existing item found by id. Both paths share one builder that fills in a generated id when none
 * is given. Id generation picks its scheme from the item type.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using static NormeRex.Data.Helpers.EnumerableExtensions;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Scripts.ReportModels;
using ReportItemBase = NormeRex.PlugIns.Scripts.ReportModels.ReportItemBase;

namespace NormeRex.PlugIns.Scripts
{
    public static class ReportExtensions
    {
        public static void AppendText(this IReport report, string text, string id = null, string sheetName = null) {
            var textItem = CreateTextReportItem(report, text, id, sheetName);

            report.AppendItem(textItem);
        }

        public static void InsertTextBefore(this IReport report, string text, string beforeReportItemId, string id = null, string sheetName = null) {
            // Null and empty ids are both rejected here with ArgumentNullException.
            if (string.IsNullOrEmpty(beforeReportItemId)) {
                throw new ArgumentNullException(nameof(beforeReportItemId));
            }
            // Ids compare case-insensitively, and the index is the raw item position among all items.
            int elementIndex = report.Report.Items.Cast<object>()
                .IndexWhere(x => string.Equals((x as BaseReportElementWithId)?.Id, beforeReportItemId, StringComparison.OrdinalIgnoreCase));

            // The text item is built only after the target is found, so a missing id throws before
            // CreateItem is called or any id is generated.
            if (elementIndex < 0) {
                throw new Exception("Element with Id " + beforeReportItemId + " not found.");
            }
            
            var textItem = CreateTextReportItem(report, text, id, sheetName);

            // The found index is passed to InsertItem as the position of the new item.
            report.InsertItem(textItem, elementIndex);
        }

        private static TextReportItem CreateTextReportItem(IReport report, string text, string id, string sheetName) {
            // A null or empty id is replaced with a generated one before CreateItem sees it.
            if (string.IsNullOrEmpty(id)) {
                id = GenerateReportId<TextReportItem>(report.Report);
            }
            
            var textItem = report.CreateItem<TextReportItem>(id, sheetName);

            textItem.Text = text;

            return textItem;
        }

        private static string GenerateReportId<T>(Report report) where T : ReportItemBase {
            
            // Text items get ids derived from the ids of the report's existing ReportText
            // elements.
            if (typeof(T) == typeof(TextReportItem)) {
                return GenerateReportId<TextReport, ReportText>(report);
                
            }

            // Other types get a random id. A 16-byte Guid encodes to 24 Base64 characters ending
            // in two '=' signs, so after '/', '+' and '=' are stripped at most 22 characters
            // remain.
            return Regex.Replace(Convert.ToBase64String(Guid.NewGuid().ToByteArray()), "[/+=]", "");
        }

        private static string GenerateReportId<TMta, TReport>(Report report) where TReport : BaseReportElementWithId {
            // Collects the ids of all report items of type TReport and hands them to the helper
            // for TMta.
            var textReport =
                report.Items.OfType<TReport>()
                    .Select(x => x.Id)
                    .ToList();
            return TransformInformationHelper.GenerateReportId<TMta>(textReport);
        }
    }
}
