/*
 * Holds a named one-dimensional data series with optional units and builds its display title.
 */
using System;

using NormeRex.Data.Pmc;

namespace NormeRex.Analysis.Core.Generators
{
	internal class MatrixData
	{
		public MatrixData(Matrix1D<double> data, string name, string units)
		{
			Data = data;
			Name = name;
			Units = units;
		}
		internal Matrix1D<double> Data { get; }
		public string Name { get; }
		private string Units { get; }

		/// <summary>
		/// Name "Temp" with Units "K" gives "Temp", a line break, then "(K)".
		/// </summary>
		public string GetTitle()
		{
			return string.IsNullOrEmpty(this.Units) ? this.Name : this.Name + Environment.NewLine + "(" + Units + ")";
		}
	}
}
