/*
 * Shared base for typed converters. It keeps the container for subclasses, routes untyped convert
 * calls to the typed Convert, and builds bold title text elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using Unity;

namespace NormeRex.Data.ReportConverter
{
    public abstract class ReportDataConverterBase<T> : IReportDataConverter<T> where T : ITableData
    {
        private readonly IUnityContainer container;

        public ReportDataConverterBase(IUnityContainer container)
        {
            this.container = container;
        }

        protected IUnityContainer Container => this.container;

        IEnumerable<BaseReportElement> IReportDataConverter.Convert(ITableData data)
        {
            // Data of another type, or null, yields an empty sequence instead of throwing.
            return data is T objOfT ? Convert(objOfT) : Enumerable.Empty<BaseReportElement>();
        }

        public abstract IEnumerable<BaseReportElement> Convert(T data);

        /// <summary>
        /// Create only a title element
        /// </summary>
        protected ReportText SpecifyTitle(string title, string id, string sheetName)
        {
            // Null, empty or whitespace titles give null, so callers must check the result before
            // adding it.
            if (string.IsNullOrWhiteSpace(title))
                return null;

            ReportText element = new ReportText
            {
                Id = id,
                Text = new[] { title },
                Bold = true,
                BoldSpecified = true,
                RowSpacingAfter = 0,
                RowSpacingAfterSpecified = true
            };

            // An empty sheet name leaves the element's sheet name unset.
            if (!string.IsNullOrEmpty(sheetName))
                element.SheetName = sheetName;

            return element;
        }
    }
}
