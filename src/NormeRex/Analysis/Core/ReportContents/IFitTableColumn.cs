/*
 * Fit table column contracts with a header, an Add taking one input at a time, and read-only Data;
 * the in/out variance lets a column accept derived inputs and expose its data as a base type.
 */
using System.Collections.Generic;

namespace NormeRex.Analysis.Core.ReportContents
{
	public interface IFitTableColumn<in TInput>
	{
		string Header { get; }

		void Add(TInput input);
	}

	public interface IFitTableColumn<in TInput, out TData> : IFitTableColumn<TInput>
	{
		IReadOnlyList<TData> Data { get; }
	}
}
