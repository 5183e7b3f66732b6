/*
 * Strips a leading bracketed workbook prefix such as "[Book.xlsx]"; input without ']' is returned
 * unchanged.
 */
namespace NormeRex.Data.Cells
{
	public static class ImportCellsHelper
	{
		public static string RemoveFileName(string selectionReference)
		{
			if (string.IsNullOrEmpty(selectionReference))
				return selectionReference;

			var index = selectionReference.IndexOf(']');
			return selectionReference.Substring(index+1);
		}
	}
}
