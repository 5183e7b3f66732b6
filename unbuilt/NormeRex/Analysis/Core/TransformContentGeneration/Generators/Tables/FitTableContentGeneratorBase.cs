using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;
using TransformContentItem = NormeRex.Data.Xml.TransformContentItem;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Tables
{
    /// <summary>
    /// Abstract class that can be used to generates the following fit tables:
    /// Statistical test fit parameters, curve fit statistics.
    /// </summary>
    /// <typeparam name="T">Some entity that store data(curve fit parameter) to write into table.</typeparam>
    internal abstract class FitTableContentGeneratorBase<T> : IReportContentGenerator
    {
        /// <summary>
        /// Gets the table header.
        /// </summary>
        protected virtual string TableHeader { get; }

        /// <summary>
        /// Corrupt data can lead to different problems. For example:
        /// sometimes we cannot fit into Michaelis Menten curves, and we get R2 = <see cref="double.NaN"/>, and we see empty <see cref="SimpleCurveFitTable" />
        /// 
        /// <para>Indicates whether [input data is valid].</para>
        /// </summary>
        protected abstract bool IsInputDataValid();

        /// <summary>
        /// Gets a value indicating whether the first row of the table is bold/not.
        /// </summary>
        protected virtual bool IsFirstRowBold { get; } = false;

        /// <summary>
        /// Enumerate table columns named using as table header.
        /// </summary>
        protected abstract IEnumerable<IFitTableColumn<T>> EnumerateColumns();

        /// <summary>
        /// Data set which is used to compose a table.
        /// </summary>
        protected abstract IEnumerable<T> EnumerateResults();

        /// <summary>
        /// Gets the transform curve fit.
        /// </summary>
        protected ITransformCurveFit TransformCurveFit { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FitTableContentGeneratorBase{T}"/> class.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">transformCurveFit</exception>
        protected FitTableContentGeneratorBase(ITransformCurveFit transformCurveFit)
        {
            TransformCurveFit = transformCurveFit ?? throw new ArgumentNullException(nameof(transformCurveFit));
        }

        /// <summary>
        /// Generates content for transform results.
        /// </summary>
        /// <param name="logger">Logger used for this operation. May be <c>null</c>.</param>
        /// <param name="contentItem">Current content item.</param>
        /// <returns>
        /// Generated content as an enumerable.
        /// </returns>
        public IEnumerable<IReportContent> Generate(ICalculationLoggerBase logger, TransformContentItem contentItem)
        {
            // Invalid input yields nothing at all rather than an empty table.
            if (IsInputDataValid())
            {
                yield return DoGenerate(contentItem.Id);
            }
        }

        /// <summary>
        /// Returns whatever CreateTable gives, which is null when no column holds data.
        /// </summary>
        private IReportContent DoGenerate(string id)
        {
            // Columns are materialized once so each result row is added to the same column
            // instances; enumerating again would yield fresh, empty columns.
            var table = EnumerateColumns().ToArray();
            foreach (var result in EnumerateResults())
            {
                // Every column receives every result in the same order, so row i lines up across
                // all columns.
                table.ForEach(x => x.Add(result));
            }

            return CreateTable(id, table);
        }

        /// <summary>
        /// Simple curve fit tables with Key-Value logic are widely used, for example
        /// Statistical test fit parameters or curve fit parameters.
        /// </summary>
        private SimpleCurveFitTable CreateTable(string id, IReadOnlyList<IFitTableColumn<T>> columns)
        {
            // One header list serves both as the display header order and the format order, so
            // they always match the column order from EnumerateColumns.
            var tableHeader = columns.Select(x => x.Header).ToArray();
            var table = new SimpleCurveFitTable(id)
            {
                Title = TableHeader,
                FormatParametersOrder = new List<string>(tableHeader),
                Headers = new List<string>(tableHeader),
                FirstRowIsBold = IsFirstRowBold,
            };

            // Columns that are neither double nor string typed are silently left out of the table.
            var doubleColumns = columns.OfType<IFitTableColumn<T, double>>();
            var stringColumns = columns.OfType<IFitTableColumn<T, string>>();

            // A table is produced only if at least one typed column holds data; with zero results
            // every column is empty and the caller receives null.
            if (doubleColumns.All(x => !x.Data.Any()) && stringColumns.All(x => !x.Data.Any()))
            {
                //no table data => no table
                return null;
            }

            SetupTableColumns(table, doubleColumns, stringColumns);
            return table;
        }

        private static void SetupTableColumns(SimpleCurveFitTable table, IEnumerable<IFitTableColumn<T, double>> doubleColumns, IEnumerable<IFitTableColumn<T, string>> stringColumns)
        {
            foreach (var column in doubleColumns)
            {
                // Assigning by header replaces any earlier column with the same header, so
                // duplicate headers keep only the last column's data.
                table.DoublesColumns[column.Header] = new List<double>();
                table.DoublesColumns[column.Header].AddRange(column.Data);
            }

            foreach (var column in stringColumns)
            {
                table.StringColumns[column.Header] = new List<string>();
                table.StringColumns[column.Header].AddRange(column.Data);
            }
        }
    }
}
