using Aspose.Cells;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace Charting
{
    /// <summary>
    /// Mutable position state for one sheet; nothing here is synchronized, so one instance should
    /// be used by one conversion at a time.
    /// </summary>
    class SheetLayoutState
    {
        #region private variables
        private int currentCellRow; // Current row number
        private int currentCellColumn; // Current actual column number
        /// <summary>
        /// Kept apart from the current values so hidden columns and rows still count toward the
        /// sheet extent.
        /// </summary>
        private int maxCurrentCellRow, maxCurrentCellColumn; // Tracker of max column number to take into account hidden column too
        private int hiddenColumnsCount; // # of hidden columns, map to new column index
        private int currentCellRowHidden, maxCurrentCellRowHidden; // Tracker of max hidden row number
        private int chartBaseRow;//Variable to keep track of the number of base chart row across

        private int lastVisibleObjectBaseRow; // Keep track of the lastvisible object row base across
        private int lastVisibleChartObjectBaseColumn; // Keep track of the lastvisible object column base across
        private int lastVisibleChartObjectWidth; // Last visible object width in cols
        private int lastVisibleChartObjectHeight; // Last visible object height in rows
        private XmlToExcel.FileSaveFormat fileSaveFormat;
        private int lastElementStartRow;
        private int lastElementEndColumn; //Keep last visible element end column
        private int currentElementSetHeight; // current elementSet height
        // temporary buffer
        private List<int> uniqueRows = new List<int>();
        private List<int> uniqueColumns = new List<int>();
        #endregion
        #region Properties
        internal int CurrentCellRow { get { return currentCellRow; } set { currentCellRow = value; } }
        internal int CurrentCellColumn { get { return currentCellColumn; } set { currentCellColumn = value; } }
        internal int MaxCurrentCellRow { get { return maxCurrentCellRow; } set { maxCurrentCellRow = value; } }
        internal int MaxCurrentCellColumn { get { return maxCurrentCellColumn; } set { maxCurrentCellColumn = value; } }
        internal int HiddenColumnsCount { get { return hiddenColumnsCount; } set { hiddenColumnsCount = value; } }
        internal int CurrentCellRowHidden { get { return currentCellRowHidden; } set { currentCellRowHidden = value; } }
        internal int MaxCurrentCellRowHidden { get { return maxCurrentCellRowHidden; } set { maxCurrentCellRowHidden = value; } }
        internal int ChartBaseRow { get { return chartBaseRow; } set { chartBaseRow = value; } }
        internal int LastVisibleObjectBaseRow { get { return lastVisibleObjectBaseRow; } set { lastVisibleObjectBaseRow = value; } }
        internal int LastVisibleChartObjectBaseColumn { get { return lastVisibleChartObjectBaseColumn; } set { lastVisibleChartObjectBaseColumn = value; } }
        internal int LastVisibleChartObjectWidth { get { return lastVisibleChartObjectWidth; } set { lastVisibleChartObjectWidth = value; } }
        internal int LastVisibleChartObjectHeight { get { return lastVisibleChartObjectHeight; } set { lastVisibleChartObjectHeight = value; } }
        internal XmlToExcel.FileSaveFormat FileSaveFormat { get { return fileSaveFormat; } set { fileSaveFormat = value; } }
        internal int LastElementStartRow { get { return lastElementStartRow; } set { lastElementStartRow = value; } }
        internal int LastElementEndColumn { get { return lastElementEndColumn; } set { lastElementEndColumn = value; } }
        internal int CurrentElementSetHeight { get { return currentElementSetHeight; } set { currentElementSetHeight = value; } }
        /// <summary>
        /// Each read returns a fresh copy, so callers cannot change the stored list through it, and
        /// looping over the property copies it every time.
        /// </summary>
        internal int[] UniqueRows { get { return uniqueRows.ToArray(); } }
        internal int[] UniqueColumns { get { return uniqueColumns.ToArray(); } }
        #endregion
        #region Methods
        /// <summary>
        /// IndexOf makes each add a linear scan, so filling n rows costs O(n²); insertion order is
        /// kept, not sorted order.
        /// </summary>
        internal void AddUniqueRow(int row)
        { if (uniqueRows.IndexOf(row) != -1) return; uniqueRows.Add(row); }
        /// <summary>
        /// Duplicates are ignored silently; adding 3, 5, 3 leaves {3, 5}.
        /// </summary>
        internal void AddUniqueColumn(int column) { if (uniqueColumns.IndexOf(column) != -1) return; uniqueColumns.Add(column); }
        #endregion
    }
    static class EmbeddedResourceLoader
    {
        #region Helpers
        /// <summary>
        /// Throws InvalidOperationException, not null, if more than one loaded assembly has this
        /// simple name; returns null when none does. Only assemblies already loaded into the
        /// current AppDomain are searched, so the resource's assembly must be loaded before this is
        /// called.
        /// </summary>
        internal static Assembly FindAssembly(string assemblyName) { return AppDomain.CurrentDomain.GetAssemblies().SingleOrDefault(assembly => assembly.GetName().Name == assemblyName); }
        internal static System.IO.Stream GetEmbeddedResourceStream(string resourcePath)//embeded file path
        {
            string assemblyName = GetAssemblyName(resourcePath);
            Assembly assembly = FindAssembly(assemblyName);
            if (assembly == null)
            {
                throw new ArgumentException(string.Format(EmbeddedStringReader.ReadString(2982), assemblyName));
            }

            // The manifest name must be the full resource path, not the part after the assembly
            // name, which is why the whole resourcePath is passed here.
            var stream = assembly.GetManifestResourceStream(resourcePath);

            if (stream == null)
            {
                throw new ArgumentException(string.Format(EmbeddedStringReader.ReadString(3051), resourcePath));
            }
            // The caller owns the returned stream and must dispose it.
            return stream;
        }


        /// <summary>
        /// The assembly name is taken from the front of the resource path by a pattern match, so
        /// the path must begin with the assembly's simple name; any resource path that does not
        /// match throws rather than falling back.
        /// </summary>
        private static string GetAssemblyName(string resourcePath)//when both the csproj output file name and the root namespace of the embedded resource file name are the same it will treat it like a folder
        {
            // IgnoreCase lets the match succeed whatever the case of the path, but FindAssembly
            // then compares names case-sensitively, so a case mismatch still ends in the
            // assembly-not-found exception.
            var regex = new System.Text.RegularExpressions.Regex(EmbeddedStringReader.ReadString(3154), System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            var match = regex.Match(resourcePath);

            if (match.Success)
                return match.Value;

            throw new ArgumentException(string.Format(EmbeddedStringReader.ReadString(3173), resourcePath));
        }
        #endregion
    }
}
