/*
 * Defines column collectors for fit tables. Each column turns an input into one cell value through
 * GetData and appends it to Data. The double and string bases only fix the cell type.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using System.Collections.Generic;

namespace NormeRex.Analysis.Core.ReportContents
{
    public abstract class FitTableDoubleColumnBase<TInput> : FitTableColumnBase<TInput, double>
    {
    }

    public abstract class FitTableStringColumnBase<TInput> : FitTableColumnBase<TInput, string>
    {
    }

    public abstract class FitTableColumnBase<TInput, TData> : IFitTableColumn<TInput, TData>, IFitTableColumn<TInput>
    {
        private readonly List<TData> _Data = new List<TData>();

        public abstract string Header { get; }

        public IReadOnlyList<TData> Data => _Data;

        protected abstract TData GetData(TInput input);

        public void Add(TInput input)
        {
            _Data.Add(GetData(input));
        }
    }
}
