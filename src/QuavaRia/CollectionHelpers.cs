/*
 * Helpers for string lists, string arrays and DataTables: deduplicating, normalising file paths,
 * joining, searching, reversing, removing rows with duplicate keys, tracing rows and sorting
 * through a view. Several string helpers end in ToStringArray, which asserts a non-empty list.
 * RemoveDuplicates on a table edits it in place, while SortDataTable returns a new table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Data;

namespace QuavaRia
{
    public static class CollectionHelpers
    {
        /// <summary>
        /// Keeps the first occurrence of each string in its original order, comparing exactly and
        /// case-sensitively, and leaves the input list unchanged. Each Contains scans the filtered
        /// list, so the work grows with the square of the count.
        /// </summary>
        public static List<string> RemoveDuplicates(this List<string> original)
        {
            // Create any new list that excludes duplicates.
            List<string> listFiltered = new List<string>();

            foreach (string strFile in original)
            {
                // Check for duplicates.
                if (!listFiltered.Contains(strFile))
                {
                    listFiltered.Add(strFile);
                }
            }

            return listFiltered;
        }

        /// <summary>
        /// Normalise: Force to Lower Case and set slashes to Backslash.
        /// </summary>
        public static string[] NormaliseFilePathList(List<string> listFiles)
        {
            Debug.Assert(listFiles != null);

            // Returns an empty array here because ToStringArray asserts that the list has at least
            // one item.
            if (listFiles.Count == 0)
            {
                return new string[] { };
            }

            // Create a new list that excludes duplicates.
            // Force all paths to Lower Case.
            // Remove duplicates.
            // Change slash type the DOS uses.
            List<string> listFilesNormal = new List<string>();

            foreach (string strFile in listFiles)
            {
                // Force to Lower Case and set slashes to Backslash.
                string strFilePathNormalized = strFile.ToLower().Replace('/', '\\');

                // Check for duplicates.
                if (!listFilesNormal.Contains(strFilePathNormalized))
                {
                     listFilesNormal.Add(strFilePathNormalized);
                 
                 }
            }

            return ToStringArray(listFilesNormal);
        }

        public static string [] ToStringArray (this List<string> listString)
        {
            Debug.Assert(listString != null);
            Debug.Assert(listString.Count > 0);

            // Convert List to Array.
            string [] arrayFiles = new string[listString.Count];
            listString.CopyTo(arrayFiles);
            return arrayFiles;
        }

        /// <summary>
        /// Ends every item with CRLF, including the last, so ["a","b"] gives "a\r\nb\r\n" and an
        /// empty list gives an empty string.
        /// </summary>
        public static string ToRowsOfStrings(this List<string> listString)
        {
            StringBuilder builder = new StringBuilder();

            foreach (string strLine in listString)
            {
                builder.AppendFormat("{0}\r\n", strLine);
            }

            return builder.ToString();
        }
    
        /// <summary>
        /// Returns the first non-empty entry containing strToFind as a case-sensitive substring, or
        /// null when none matches or strToFind is empty.
        /// </summary>
        public static string FindFirstContains(this string[] stringArray, string strToFind)
        {
            Debug.Assert(!string.IsNullOrEmpty(strToFind));

            if (string.IsNullOrEmpty(strToFind)) return null;

            foreach (string strLine in stringArray)
            {
                if (string.IsNullOrEmpty(strLine)) continue;
                if (strLine.Contains(strToFind)) return strLine;
            }

            return null;
        }

        public static string[] Reverse (this string[] stringArray)
        {
            List<string> listStrings = new List<string>(stringArray);

            listStrings.Reverse();

            return listStrings.ToStringArray();
        }

        #region Table Handling Methods
        /// <summary>
        /// Keeps the first row of each key and removes later rows whose key columns all equal it.
        /// After a removal the same index is checked again, and it only advances when nothing is
        /// found. Example: with keys A,B,A,A, at index 0 rows 2 and 3 are removed, leaving A,B; the
        /// recheck advances to 1, and the loop ends because the last row has nothing after it.
        /// </summary>
        public static void RemoveDuplicates(DataTable tbl, DataColumn[] keyColumns)
		{
			int rowNdx = 0;
			while(rowNdx < tbl.Rows.Count-1)
			{
				DataRow[] dupRows = GetDuplicateRows(tbl, rowNdx, keyColumns);

				if(dupRows.Length > 0)
				{
					foreach (DataRow dupRow in dupRows)
						tbl.Rows.Remove(dupRow);
				}
				else
				{
					rowNdx++;
				}
			}
		}

		static DataRow[] GetDuplicateRows(DataTable tbl, int rowNdx, DataColumn[] keyColumns)
		{
			ArrayList rows = new ArrayList();
			DataRow row = tbl.Rows[rowNdx];

			for (int compNdx = rowNdx + 1; compNdx < tbl.Rows.Count; compNdx++)
			{
				DataRow compRow = tbl.Rows[compNdx];
				if (CompareRows(row, compRow, keyColumns))
					rows.Add(compRow);
			}

			return (DataRow[])rows.ToArray(typeof(DataRow));
		}

		/// <summary>
		/// Compares values with Equals column by column and stops at the first mismatch; with an
		/// empty keyColumns array every pair matches.
		/// </summary>
		static bool CompareRows(DataRow lhs, DataRow rhs, DataColumn[] keyColumns)
		{
			bool isMatch = true;

			foreach (DataColumn keyCol in keyColumns)
			{
				isMatch &= lhs[keyCol].Equals(rhs[keyCol]);
				if (!isMatch)
					break;
			}

			return isMatch;
		}

		/// <summary>
		/// Rows are numbered from 1; Debug.WriteLine output appears only in builds with DEBUG
		/// defined.
		/// </summary>
		public static void TraceDataTable (DataTable tbl)
		{			
			Debug.WriteLine("Trace of DataTable, Contained " + tbl.Rows.Count.ToString());

			int nRowCount = 1;
			foreach (DataRow dr in tbl.Rows)
			{
                string strTrace = "Row No : " + nRowCount.ToString() + " : ";

				foreach (object oValue in dr.ItemArray)
				{
					strTrace = strTrace + oValue.ToString() + "    ";
				}

				Debug.WriteLine(strTrace);
				nRowCount++;
			}
		}

        public static void SortDataTable(ref DataTable tbl, DataColumn[] keyColumns, bool bAscending)
        {
            tbl = SortDataTable(tbl, keyColumns, bAscending);
        }

        /// <summary>
        /// Sorts the table's default view by the key columns and returns the result as a new table.
        /// </summary>
        public static DataTable SortDataTable(DataTable tbl, DataColumn[] keyColumns, bool bAscending)
        {
            // Use the default DataView of the DataTable.
            DataView view1 = tbl.DefaultView;

            string strSortKey = "";
            // Joins each column's ToString text with commas, so columns Name and Age give
            // "Name,Age".
            for (int nIndex = 0; nIndex < keyColumns.Length; nIndex++)
            {
                strSortKey += keyColumns[nIndex].ToString();
                if (nIndex < keyColumns.Length - 1)
                {
                    strSortKey += ",";
                }
            }

            if (bAscending == false)
            {
                // DESC is added after every key column, so all keys sort descending;
                // keys A and B give "A DESC,B DESC".
                strSortKey = strSortKey.Replace(",", " DESC,") + " DESC";
            }

            // Setting Sort on DefaultView changes the view owned by the passed table, so that sort
            // stays in effect on it after this returns.
            view1.Sort = strSortKey;

            return view1.ToTable();
        }
        #endregion
    }
}
