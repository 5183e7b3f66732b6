/*
 * Turns a well ID of letters then digits into a one-based position counted row by row across a
 * layout of the given width.
 */
#region

using System;
using System.Text.RegularExpressions;

#endregion
namespace AssayRun.Utility
{
	public class WellId
	{
		public static int ConvertWellIdToPos(string wellId, int layoutWidth, int layoutHeight)
		{
			const string idPatten = "^([A-Z]|[a-z])+[0-9]+$";
			if (!Regex.IsMatch(wellId, idPatten))
			{
				throw new ArgumentException(String.Format("WellId {0} is not a valid Well ID", wellId));
			}
			const string rowPattern = "^([A-Z]|[a-z])+";
			var rowStr = Regex.Match(wellId, rowPattern).ToString().ToLower();

			const string colPattern = "[0-9]+$";
			var colStr = Regex.Match(wellId, colPattern).ToString().ToLower();
			var col = Int32.Parse(colStr);


			// Letters count from a as row 1 regardless of case; two letters give first*26 +
			// second, so AB is row 28.
			var row = 1 + rowStr[0] - 'a';
			if (rowStr.Length == 2)
			{
				var row2 = 1 + rowStr[1] - 'a';	
				row = row*26 + row2;
			}
			if(rowStr.Length>2) 
			{
				throw new NotImplementedException();
			}
            // For example, B3 on a width-12 layout gives 1 + 12*1 + 2 = 15.
            return 1 + layoutWidth * (row - 1) + (col - 1);
		}
	}
}
