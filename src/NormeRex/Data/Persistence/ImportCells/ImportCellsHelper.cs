using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Aspose.Cells;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using System;

namespace NormeRex.Data.Persistence.ImportCells
{
    /// <summary>
    /// Provides functionality for importing arbitrary sets of cell values from Excel files.
    /// </summary>
    public static class ImportCellsHelper
    {
        #region Public Methods

        /// <summary>
        /// Imports cell values from files of supporting Excel-related formats.
        /// </summary>
        /// <param name="fileName">A valid pathname of the file from which cell values should be drawn.</param>
        /// <param name="selectionReference">A cell or group of cells from which values should be
        /// imported in the specified file. This string follows the same conventions as in formulas
        /// from spreadsheet software. The cell values to be sampled are selected as a rectangle region
        /// in the form of cell1:cell2, where cell1 and cell2 specify the upper-left and lower-right bounds
        /// of the region, respectively. Work sheet names and cell ranges can be prefixed to cell
        /// references, each delimited by !, that specify the ranges of each work sheet and the
        /// cells in those ranges from which to import values. These references can be separated
        /// from each other by a ; character, denoting that the sampling method used on each of the
        /// selected work sheets is identical.</param>
        /// <param name="layout">Layout details that define a structure of an assay, comprising
        /// of a set of target layouts (assays) and global container layouts (plates).</param>
        /// <param name="isRack">flag</param>
        /// <exception cref="System.ArgumentNullException">The specified file path to which to commit 
        /// the data import or the selection range is equal to null or string.Empty.</exception>
        /// <exception cref="System.IO.FileNotFoundException">Could not find the specified file in
        /// the overall system hierarchy.</exception>
        /// <exception cref="System.ArgumentException">One or more of the specified selection references
        /// cannot be represented as a valid set of table-orientated cell ranges.</exception>
        /// <exception cref="System.FormatException">The specified cell contains strings that are not
        /// representations of a valid double value.</exception>
        public static List<string> ImportCells(string fileName, string selectionReference, BaseLayout layout = null, bool isRack = false)
        {
            CheckArgumentErrors(fileName, selectionReference);

            List<string> imports = new List<string>();
            List<string> selectionReferences = SplitSelectionReferences(selectionReference);

            using (Workbook workbook = new Workbook(fileName))
            {
                foreach (string reference in selectionReferences)
                {
                    imports.AddRange(ImportCellsFromSelectionReference(workbook, reference));
                }
            }


            // Padding and trimming apply only to a full Layout that is not a rack; any other
            // layout, null or rack gets the raw values.
            if (!(layout is NormeRex.Data.Layout.LayoutDetails.Layout fullLayout) || isRack)
                return imports;

            int startPositionsForRetainedImports = fullLayout.Containers[0].NumPositionsUsed();
            int totalPositions = fullLayout.Containers[0].Positions.Count;

            // Surplus values are cut back to the positions in use unless the count equals every
            // position on the first container. With 96 positions and 80 in use, 96 values are kept
            // but 90 are trimmed to 80.
            if (imports.Count > startPositionsForRetainedImports)
            {
                if (imports.Count != totalPositions)
                    imports = imports.GetRange(0, startPositionsForRetainedImports);
                // Do not trim if the number of positions in the layout matches
                // the number of imported data values.
            }
            else if (imports.Count < startPositionsForRetainedImports)
            {
                // Missing values are filled with "0" formatted in the invariant culture, so the
                // list length always equals the positions in use.
                imports.AddRange(Enumerable.Repeat(Convert.ToString(0.0, CultureInfo.InvariantCulture), startPositionsForRetainedImports - imports.Count));
            }

            return imports;
        }

        /// <summary>
        /// Imports cell values from files of supporting Excel-related formats.
        /// </summary>
        /// <param name="fileName">A valid pathname of the file from which cell values should be drawn.</param>
        /// <param name="selectionReference">A cell or group of cells from which values should be
        /// imported in the specified file. This string follows the same conventions as in formulas
        /// from spreadsheet software. The cell values to be sampled are selected as a rectangle region
        /// in the form of cell1:cell2, where cell1 and cell2 specify the upper-left and lower-right bounds
        /// of the region, respectively. Work sheet names and cell ranges can be prefixed to cell
        /// references, each delimited by !, that specify the ranges of each work sheet and the
        /// cells in those ranges from which to import values. These references can be separated
        /// from each other by a ; character, denoting that the sampling method used on each of the
        /// selected work sheets is identical.</param>
        /// <returns>A list of unformatted strings of the data values imported from the target cells.</returns>
        /// <exception cref="System.ArgumentException">If <paramref name="fileName"/> or <paramref name="selectionReference"/>
        /// are not valid.</exception>
        /// <exception cref="System.IO.FileNotFoundException">If <paramref name="fileName"/> does not exist.</exception>
        public static List<string> ImportCellsAsString(string fileName, string selectionReference)
        {
            CheckArgumentErrors(fileName, selectionReference);

            List<string> imports = new List<string>();
            List<string> selectionReferences = SplitSelectionReferences(selectionReference);

            using (Workbook workbook = new Workbook(fileName))
            {
                foreach (string reference in selectionReferences)
                    imports.AddRange(ImportCellsFromSelectionReference(workbook, reference, true).Cast<string>());
            }

            return imports;
        }

        /// <summary>
        /// Gets the part of an Excel selection reference that denotes the effective cell area
        /// from which to capture data values.
        /// </summary>
        /// <param name="selectionReference">An Excel selection reference,
        /// </param>
        public static string GetSimplifiedCellsReference(string selectionReference)
        {
            if (string.IsNullOrEmpty(selectionReference))
                return selectionReference;

            // Everything up to the last character ']' is dropped, including a bracketed workbook
            // prefix; with no ']', IndexOf gives -1 and the whole string is returned.
            int startIndex = selectionReference.IndexOf(']');
            return selectionReference.Substring(startIndex + 1);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// This is a lazy iterator, so the worksheet lookup and range errors occur only during
        /// enumeration; that happens inside the using block because AddRange enumerates at once.
        /// </summary>
        private static IEnumerable<string> ImportCellsFromSelectionReference(Workbook workbook, string selectionReference, bool stringValue = false)
        {
            Worksheet workSheet = GetTargetWorkSheet(workbook, selectionReference);

            if (workSheet == null)
                throw new ArgumentException("The specified selection reference " + selectionReference + " is not valid.");

            CellArea region = GetTargetCellArea(selectionReference, workSheet.Cells);

            // Values are read row by row, left to right in each row.
            for (int i = region.StartRow; i <= region.EndRow; i++)
                for (int j = region.StartColumn; j <= region.EndColumn; j++)
                {
                    Cell cell = workSheet.Cells[i, j];
                    string strCell = GetCellStringValue(stringValue, cell);
                    yield return strCell;
                }
        }

        private static Worksheet GetTargetWorkSheet(Workbook workbook, string selectionReference)
        {
            string workSheetName = GetWorkSheetName(selectionReference);

            if (!string.IsNullOrEmpty(workSheetName))
                return workbook.Worksheets[workSheetName];
            else
                return workbook.Worksheets[0];
        }

        private static CellArea GetTargetCellArea(string selectionReference, Aspose.Cells.Cells cells)
        {
            selectionReference = SimplifyReferenceString(selectionReference);

            string cellsAreaStart;
            string cellsAreaEnd;

            // Determine the range of cells that determine the area
            // that should be read from the current work sheet.

            if (selectionReference.Contains(":"))
            {
                int index = selectionReference.IndexOf(":");
                cellsAreaStart = selectionReference.Substring(0, index);
                cellsAreaEnd = selectionReference.Substring(index + 1);
            }
            else
                cellsAreaStart = cellsAreaEnd = selectionReference;

            try
            {
                var region = CellArea.CreateCellArea(cellsAreaStart, cellsAreaEnd);

                // Adjust the end point of the cell selection range if the user
                // is selecting all the data cells in a target work sheet.
                // For our purposes, data cells are those cells containing values
                // and the next nearest cell with any cell data.

                if (IsColumnReference(cellsAreaStart) || IsColumnReference(cellsAreaEnd))
                    region.EndRow = cells.MaxDataRow;

                if (IsRowReference(cellsAreaStart) || IsRowReference(cellsAreaEnd))
                    region.EndColumn = cells.MaxDataColumn;

                return region;
            }
            catch (Exception ex)
            {
                throw new ArgumentException("The specified selection reference " + selectionReference + " is not valid.", ex);
            }
        }

        private static bool IsColumnReference(string referenceString)
        {
            // Only a column written with a leading '$' counts; a plain "A" is handled by
            // CreateCellArea.
            return Regex.IsMatch(referenceString, @"^\$[a-zA-Z]+$");
        }

        private static bool IsRowReference(string referenceString)
        {
            return Regex.IsMatch(referenceString, @"^\$\d+$");
        }

        private static string SimplifyReferenceString(string selectionReference)
        {
            // Remove the work sheet name (if any) from the selection reference string
            // for the next step.

            if (selectionReference.Contains("!"))
                selectionReference = selectionReference.Remove(0, selectionReference.IndexOf("!") + 1);

            return selectionReference;
        }

        private static string GetCellStringValue(bool stringValue, Cell cell)
        {
            // A null cell returns null here, whereas the numeric path turns it into "-".
            if (stringValue)
                return cell?.StringValue;

            // Blank or whitespace cells give "-" as a placeholder for missing data.
            if (string.IsNullOrWhiteSpace(cell?.StringValue ?? string.Empty))
                return "-";

            // Parsing uses the current culture, while output uses the invariant culture, so "1,5"
            // may parse differently on different machines.
            if (double.TryParse(cell.StringValue, out double result))
                return Convert.ToString(result, CultureInfo.InvariantCulture);

            throw new FormatException(cell.StringValue + " does not represent a double number in a valid format.");
        }

        private static void CheckArgumentErrors(string fileName, string selectionReference)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentNullException("fileName");

            if (string.IsNullOrEmpty(selectionReference))
                throw new ArgumentNullException("selectionReference");

            if (!File.Exists(fileName))
                throw new FileNotFoundException("Could not find " + fileName);
        }

        private static List<string> SplitSelectionReferences(string selectionReference)
        {
            List<string> selectionReferences = new List<string>();
            string currentWorkSheetName = string.Empty;

            // Commas separate independent references, and empty pieces are dropped. The sheet name
            // found in one piece carries over to the next pieces through currentWorkSheetName.
            string[] referenceSet = selectionReference.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var reference in referenceSet)
            {
                selectionReferences.AddRange(ResolveMultipleReferences(reference, ref currentWorkSheetName));
            }

            return selectionReferences;
        }

        private static List<string> ResolveMultipleReferences(string subReference, ref string currentWorkSheetName)
        {
            if (!subReference.Contains(";"))
            {
                string workSheetName = GetWorkSheetName(subReference);

                // An explicit sheet name becomes the default for later references that give none.
                if (!string.IsNullOrEmpty(workSheetName))
                    currentWorkSheetName = workSheetName;
                else if (!string.IsNullOrEmpty(currentWorkSheetName))
                    return new List<string>() { currentWorkSheetName + "!" + subReference };
                else
                    return new List<string>() { subReference };

                return new List<string>() { subReference };
            }

            // Every semicolon-separated range in one group gets the last sheet name found in the
            // group, or else the sheet carried over from earlier groups.
            List<string> references = subReference.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            string ultimateWorkSheetName = string.Empty;

            foreach (var reference in references)
            {
                string workSheetName = GetWorkSheetName(reference);
                if (!string.IsNullOrEmpty(workSheetName))
                    ultimateWorkSheetName = workSheetName;
            }

            if (string.IsNullOrEmpty(ultimateWorkSheetName))
            {
                if (string.IsNullOrEmpty(currentWorkSheetName))
                    return references;

                ultimateWorkSheetName = currentWorkSheetName;
            }

            for (int i = 0; i < references.Count; i++)
            {
                if (!references[i].Contains("!"))
                    references[i] = ultimateWorkSheetName + "!" + references[i];
            }

            currentWorkSheetName = ultimateWorkSheetName;

            return references;
        }

        private static string GetWorkSheetName(string reference)
        {
            if (reference.IndexOf('!') < 0)
                return string.Empty;

            // The name is everything before the first '!'; any quotes around it are removed.
            string name = reference.Substring(0, reference.IndexOf('!'));
            if (name.Length > 1 && name.StartsWith("'") && name.EndsWith("'"))
                name = name.Substring(1, name.Length - 2).Replace("''", "'");
            return name;
        }

        #endregion
    }
}
