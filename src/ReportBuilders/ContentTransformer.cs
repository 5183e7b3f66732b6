/*
 * Turns transform-content data into a flat list of report elements: a title element when one is
 * created, followed by the elements produced from each table item. Each item is handed to
 * whichever converter the registry returns for it, and all their outputs are joined in item order.
 * Data with no items produces no elements at all, and the empty-report path yields a single
 * placeholder element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Reports;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace ReportBuilders
{
    internal class ContentTransformer : ReportConverterBase<TransformContentData>
    {
        private readonly ReportConverterRegistry converterFactory;

        public ContentTransformer(ReportConverterRegistry converterFactory)
        {
            if (converterFactory == null) throw new ArgumentNullException(nameof(converterFactory));

            this.converterFactory = converterFactory;
        }

        private ReportConverterRegistry ConverterFactory => converterFactory;

        protected override IEnumerable<BaseReportElement> BuildElements(TransformContentData data)
        {
            var items = data.Items;
            // A null or empty item list returns nothing, so no title element is produced either.
            if (items == null || !items.Any()) return Enumerable.Empty<BaseReportElement>();

            var elements = new List<BaseReportElement>();

            var titleElement = CreateTitleElement(data);
            if (titleElement != null) elements.Add(titleElement);

            elements.AddRange(CreateItemElements(data.Items));

            return elements;
        }

        private IReadOnlyList<BaseReportElement> CreateItemElements(IEnumerable<ITableData> items)
        {
            // One item may yield several elements, so SelectMany flattens them; ToList runs each
            // conversion once and drops null entries.
            var converted = items.SelectMany(ConvertToElement);
            return converted.Where(e => e != null).ToList();
        }

        private IEnumerable<BaseReportElement> ConvertToElement(ITableData item)
        {
            IReportDataConverter converter = ConverterFactory.GetConverter(item);
            // An item for which the registry returns no converter adds no elements instead of
            // raising an error.
            if (converter != null) return converter.Convert(item);

            return Enumerable.Empty<BaseReportElement>();
        }

        protected override IEnumerable<EmptyReportElement> BuildEmptyElements(TransformContentData data)
        {
            // This yields exactly one placeholder, keyed by the title id built from the same data.
            yield return new EmptyReportElement(BuildTitleId(data));
        }
    }
}
