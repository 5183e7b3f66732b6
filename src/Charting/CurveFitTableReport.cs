/*
 * Builds a single table of report content from columns and items supplied by a subclass.
 * GenerateReportContents first checks the subclass's enable flag. CreateReportContent then feeds
 * every item into every column and copies the columns into a SimpleCurveFitTable keyed by column
 * header. Only columns holding double or string values have their data copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.CurveFits;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;

namespace Charting
{
    abstract class CurveFitTableReport<TItem> : IReportContentGenerator
    {
		private readonly string tableHeader;
	    private readonly bool isFirstRowBold;
	    private readonly ITransformCurveFit transformCurveFit;

		protected abstract bool IsReportEnabled();
		protected abstract IEnumerable<IFitTableColumn<TItem>> GetColumns();
        protected abstract IEnumerable<TItem> GetItems();

	    protected CurveFitTableReport(ITransformCurveFit transformCurveFit)
	    {
	        // Rejecting null here lets subclasses read TransformCurveFit without checking it.
	        if (transformCurveFit == null)
	            throw new ArgumentNullException("transformCurveFit");

	        this.transformCurveFit = transformCurveFit;
	    }

	    protected virtual string TableHeader { get { return tableHeader; } }

	    protected virtual bool IsFirstRowBold { get { return isFirstRowBold; } }
	    
	    protected ITransformCurveFit TransformCurveFit { get { return transformCurveFit; } }

        public IEnumerable<IReportContent> GenerateReportContents(ICalculationLoggerBase calculationLogger, TransformContentItem contentItem)
        {
			// Yields at most one content. Because this is an iterator, nothing runs until the
			// caller enumerates.
			if(IsReportEnabled()) 
	            yield return CreateReportContent(contentItem.Id);
        }

        private IReportContent CreateReportContent(string id)
        {
            // The array is built once so the same column instances that receive the items are the
            // ones read later.
            var fitTableColumns = GetColumns().ToArray();

            // Items are added row by row, so two items and three columns make six Add calls.
            foreach (var curCalculationInput in GetItems())
                Array.ForEach(fitTableColumns, tableColumn => tableColumn.Add(curCalculationInput));

            return CreateCurveFitTable(id, fitTableColumns);
        }
        
        private SimpleCurveFitTable CreateCurveFitTable(string id, IReadOnlyList<IFitTableColumn<TItem>> tableColumns)
        {
	        var headers = tableColumns.Select(tableColumn => tableColumn.Header).ToArray();
	        // Format order and headers come from this one array, so they keep the same column
	        // order.
	        var parametersOutputNames = headers;

            var retVal = new SimpleCurveFitTable(id)
            {
                Title = TableHeader,
                FormatParametersOrder = parametersOutputNames.ToList(),
                Headers = headers.ToList(),
                FirstRowIsBold = IsFirstRowBold
            };

	        var doubleTableColumns = tableColumns.OfType<IFitTableColumn<TItem, double>>();
			var stringTableColumns = tableColumns.OfType<IFitTableColumn<TItem, string>>();

	        // When no double or string column has data, null is returned and yielded above in
	        // place of a table. Columns of other value types play no part in this check.
	        if (doubleTableColumns.All(tableColumn => !tableColumn.Data.Any()) && stringTableColumns.All(tableColumn => !tableColumn.Data.Any()))
		        return null;

	        FillColumns(retVal, doubleTableColumns, stringTableColumns);

	        return retVal;
        }

        private static void FillColumns(SimpleCurveFitTable table, IEnumerable<IFitTableColumn<TItem, double>> doubleColumns, IEnumerable<IFitTableColumn<TItem, string>> stringColumns)
        {
            foreach (var tableColumn in doubleColumns)
            {
                // Each header gets a new list filled with that column's data in item order.
                table.DoublesColumns[tableColumn.Header] = new List<double>();
                table.DoublesColumns[tableColumn.Header].AddRange(tableColumn.Data);
            }

            foreach (var tableColumn in stringColumns)
            {
                table.StringColumns[tableColumn.Header] = new List<string>();
                table.StringColumns[tableColumn.Header].AddRange(tableColumn.Data);
            }
        }
    }
}
