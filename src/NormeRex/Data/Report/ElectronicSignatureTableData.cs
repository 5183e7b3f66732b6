/*
 * Holds electronic-signature table data as a list of rows, each with operation info, a user name,
 * a date-time kept as text, and a strikethrough flag.
 */
using System;
using System.Collections.Generic;

namespace NormeRex.Data.Report
{
	public class ElectronicSignatureTableData : TableDataBase
	{
		public ElectronicSignatureTableData()
		{
		}
		
		public List< Row > Rows { get; set; } = new List< Row >();

		public class Row
		{
			public Row()
			{
			}

			public string OperationInfo { get; set; }

			public string UserFullName { get; set; }

			public string DateTime { get; set; }

			public bool IsStrikethrough { get; set; }
		}
	}
}
