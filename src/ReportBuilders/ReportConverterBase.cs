/*
 * Gives typed converters a common entry point. Convert ignores data of the wrong type or without
 * an id, and routes empty data to placeholder elements and all other data to the subclass's
 * BuildElements. It also builds a bold title, or an empty placeholder when the title is blank,
 * with overridable hooks for the title id and its customization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Reports;
using NormeRex.Data;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace ReportBuilders {
    abstract class ReportConverterBase<T> : IReportDataConverter where T : ITableData {
        public IEnumerable<BaseReportElement> Convert(ITableData data) {
            // A type mismatch or a null or empty id yields an empty sequence, not an exception.
            return data is T castedData && !string.IsNullOrEmpty(castedData.Id)
                ? castedData.IsEmpty ? BuildEmptyElements(castedData) : BuildElements(castedData)
                : Enumerable.Empty<BaseReportElement>();
        }

        protected abstract IEnumerable<BaseReportElement> BuildElements(T data);

        /// <summary>
        /// By default this emits a single placeholder carrying the data id.
        /// </summary>
        protected virtual IEnumerable<EmptyReportElement> BuildEmptyElements(T data) {
            yield return new EmptyReportElement(data.Id);
        }

        protected BaseReportElement CreateTitleElement(T data) {
            return string.IsNullOrWhiteSpace(data.Title) ? new EmptyReportElement(BuildTitleId(data)) : GetTitle(data);
        }

        private ReportText GetTitle(T data) {
            var t = new ReportText {
                Id = BuildTitleId(data),
                Text = new[] { data.Title },
                Bold = true,
                BoldSpecified = true,
                RowSpacingAfter = 0,
                RowSpacingAfterSpecified = true,
            };
            // The sheet name is copied only when it is non-empty.
            if (!string.IsNullOrEmpty(data.SheetName)) {
                t.SheetName = data.SheetName;
            }

            ApplyTitleCustomization(t);
            return t;
        }

        protected virtual void ApplyTitleCustomization(ReportText title) {
        }

        /// <summary>
        /// The default title id appends Title, so id A gives ATitle.
        /// </summary>
        protected virtual string BuildTitleId(T data) => $"{data.Id}Title";
    }
}
