/*
 * Opens an Excel workbook from an import file with Aspose.Cells and indexes its plate results,
 * well results and parameters sheets by WorksheetType. A sheet missing from the file is simply
 * absent from the index. The instance holds the Aspose workbook, and Dispose releases it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Cells;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class NodeWorkbook.
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    internal class NodeWorkbook : IDisposable
    {
        private readonly Dictionary<WorksheetType, NodeWorksheet> _worksheets;
        private Workbook Workbook { get; }

        #region Constructors and Destructor
        public NodeWorkbook(IImportFile file)
        {
            if (file == null)
                throw new ArgumentNullException(nameof(file));
            Workbook = new Workbook(file.OpenRead());
            // ToDictionary would throw on a duplicate type, but the name list in
            // EnumerateWorksheets pairs each name with a different type.
            _worksheets = EnumerateWorksheets(Workbook).ToDictionary(w => w.Type);
        }
        #endregion
        #region Public Methods

        public IEnumerable<NodeWorksheet> Worksheets => _worksheets.Values;

        private IEnumerable<NodeWorksheet> EnumerateWorksheets(Workbook workbook)
        {
            var worksheetTypes = new(string name, WorksheetType type)[]
            {
                ("Plate results", WorksheetType.Plate),
                ("Well results", WorksheetType.Well),
                ("Parameters", WorksheetType.Parameters)
            };
            foreach (var (name, type) in worksheetTypes)
            {
                // Looks the sheet up by its exact name. A null result is skipped, which leaves
                // that type out of the index.
                var worksheet = workbook.Worksheets[name];
                if (worksheet == null)
                    continue;
                yield return new NodeWorksheet(worksheet, type);
            }
        }

        public bool ContainsWorksheet(WorksheetType type) => 
            _worksheets.ContainsKey(type);

        /// <summary>
        /// Returns false with a null worksheet for a missing type. GetWorksheet instead throws
        /// InvalidOperationException naming the type.
        /// </summary>
        public bool TryGetWorksheet(WorksheetType type, out NodeWorksheet worksheet)
        {
            worksheet = null;
            if (!ContainsWorksheet(type))
                return false;
            worksheet = _worksheets[type];
            return true;
        }

        public NodeWorksheet GetWorksheet(WorksheetType type)
        {
            if (!TryGetWorksheet(type, out var worksheet))
                throw new InvalidOperationException($"The {type} worksheet is not available.");
            return worksheet;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Workbook.Dispose();
        }
        #endregion
    }
}
