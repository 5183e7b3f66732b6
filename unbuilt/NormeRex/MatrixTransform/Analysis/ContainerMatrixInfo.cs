/*
 * Holds one matrix's settings for a single container: name, units, and whether it goes into sample
 * or matrix tables, each paired with a Specified flag.
 */
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.Analysis
{
	public class ContainerMatrixInfo
	{
		public string Units { get; set; }
		public string Name { get; set; }
		public bool IncludeInSampleTables { get; set; }
		public bool IncludeInSampleTablesSpecified { get; set; }
		public bool IncludeInMatrixTables { get; set; }
		public bool IncludeInMatrixTablesSpecified { get; set; }

		public ContainerMatrixInfo()
		{
			Units = string.Empty;
			Name = string.Empty;
		}

		/// <summary>
		/// Returns a field-by-field copy, so later edits to the copy leave this instance unchanged.
		/// </summary>
		public ContainerMatrixInfo CreateCopy()
		{
			return new ContainerMatrixInfo
			{
				Units = Units,
				Name = Name,
				IncludeInSampleTables = IncludeInSampleTables,
				IncludeInSampleTablesSpecified = IncludeInSampleTablesSpecified,
				IncludeInMatrixTables = IncludeInMatrixTables,
				IncludeInMatrixTablesSpecified = IncludeInMatrixTablesSpecified
			};
		}
	}
}
