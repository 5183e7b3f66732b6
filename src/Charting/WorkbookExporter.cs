/*
 * Converts a FileStructureInfo description of sheets and their elements into an Aspose.Cells
 * workbook and saves it either in the workbook's native format or as HTML/MHTML. SaveWorkbook
 * walks each sheet's elements in order, keeping a shared SheetLayoutState cursor that places
 * elements below one another or beside one another, and hands each element to a renderer picked by
 * its runtime type from InstanceRegistry. Once the sheets are filled, it applies the worksheet
 * protection described in the structure's XML document and saves. HTML output then gets a text
 * post-pass over the saved file and its companion files.
 */
namespace Charting
{
    using System;
    using System.Linq;
    using System.Xml;
    using System.Text.RegularExpressions;
    using System.IO;
    using System.Drawing.Imaging;

    using Aspose.Cells;

    using XmlToExcel;
    using XmlToExcel.ObjectModel;

    class WorkbookExporter
    {
        /// <summary>
        /// Set as the standard column width and row height on every sheet, so columns and rows that
        /// renderers do not size keep these values.
        /// </summary>
        const double DefaultColumnWidth = 8.40;
        const double DefaultRowHeight = 15.0;

        /// <summary>
        /// Created on the first RewriteMarkup call and then reused by every instance, because the
        /// field is static.
        /// </summary>
        static MatchEvaluator matchEvaluator;

        /// <summary>
        /// Runs once before the type is first used, so the library license is in place before
        /// SaveWorkbook creates any Workbook.
        /// </summary>
        static WorkbookExporter()
        {
            License license = new License();
            license.SetLicense(EmbeddedStringReader.ReadString(2949));
        }

        /// <summary>
        /// Rejects a null structure or a null or empty path through the validators before doing any
        /// work, then builds one worksheet per entry in fileStructure.Sheets.
        /// </summary>
        internal void SaveWorkbook(FileStructureInfo fileStructure,
            string filePath, FileSaveFormat saveFormat)
        {
            var validatedStructure = HelperUtilities.ValidateNotNull(fileStructure, EmbeddedStringReader.ReadString(1748));
            var validatedPath = HelperUtilities.ValidateStringNotNullAndNotEmpty(filePath, EmbeddedStringReader.ReadString(1765));
            // HTML and MHTML share the HTML save options and the cleanup pass, and skip print
            // title rows, which only matter for printed output.
            var isHtml = (saveFormat == FileSaveFormat.Html || saveFormat == FileSaveFormat.MHTML);
            var workbook = new Workbook();
            var sheetIndex = 0;
            for (;;)
            {
                if (sheetIndex >= fileStructure.Sheets.Count)
                    break;
                var sheetInfo = fileStructure.Sheets[sheetIndex];
                var layout = new SheetLayoutState();
                Worksheet worksheet = null;
                // A new Workbook already holds a sheet, so existing sheets are reused by index and
                // new ones are added only past that point, which avoids an extra empty sheet.
                if (sheetIndex < workbook.Worksheets.Count)
                    worksheet = workbook.Worksheets[sheetIndex];
                else
                    worksheet = workbook.Worksheets.Add(sheetInfo.WorksheetName);
                // An empty name keeps the sheet's current name instead of clearing it.
                if (!string.IsNullOrEmpty(sheetInfo.WorksheetName))
                    worksheet.Name = sheetInfo.WorksheetName;
                worksheet.Cells.StandardWidth = DefaultColumnWidth;
                worksheet.Cells.StandardHeight = DefaultRowHeight;
                // Must run before any element renders, since renderers and the hidden-column pass
                // below read MaxCurrentCellColumn.
                UpdateMaxColumn(sheetInfo,
                    layout);
                layout.FileSaveFormat = saveFormat;
                // Spacing after a floated element is carried to the next stacked element; for
                // example, a floated element with RowSpacingAfter 2, followed by a stacked one
                // with RowSpacingBefore 1, moves the cursor down 3 rows.
                var pendingRowSpacing = 0;
                // PrintTitleRows holds one range, so only the last table with a header row sets
                // it.
                var lastTitledTable = sheetInfo.Elements.LastOrDefault(
                    HasHeaderRow);
                foreach (var element in sheetInfo.Elements)
                {
                    // A floated element returns to the previous element's start row and sits to
                    // its right, FloatObjectSpacing columns past where that element ended.
                    if (element.IsFloated)
                    {
                        layout.CurrentCellRow = layout.LastElementStartRow;
                        layout.LastElementEndColumn += element.FloatObjectSpacing;
                        pendingRowSpacing = element.RowSpacingAfter;
                    }
                    else
                    {
                        // A stacked element starts a new set at column 0, with its set height
                        // reset, so floated elements after it are measured from it.
                        layout.CurrentCellRow += element.RowSpacingBefore;
                        layout.CurrentCellRow += pendingRowSpacing;
                        pendingRowSpacing = 0;
                        layout.LastElementEndColumn = 0;
                        layout.CurrentElementSetHeight = 0;
                    }
                    if (element is GroupTableInfo)
                    {
                        if (!isHtml)
                        {
                            // Called before rendering, so the title range starts at the row where
                            // the table's header will be written.
                            if (element == lastTitledTable)
                                SetPrintTitleRows(layout, element as GroupTableInfo, worksheet);
                        }
                        // Element types other than these six render nothing, but the cursor update
                        // below still runs for them.
                        InstanceRegistry.GetWorkbookPartProvider().RenderElement(worksheet, layout, element);
                    }
                    else if (element is ScatterXYChartInfo)
                        InstanceRegistry.GetSheetPartProvider().RenderElement(worksheet, layout, element);
                    else if (element is HyperlinkInfo)
                        InstanceRegistry.GetSharedStringsProvider().RenderElement(worksheet, layout, element);
                    else if (element is TextInfo)
                        InstanceRegistry.GetStylesPartProvider().RenderElement(worksheet, layout, element);
                    else if (element is ImageInfo)
                        InstanceRegistry.GetRelationshipProvider().RenderElement(worksheet, layout, element);
                    else if (element is WatermarkInfo)
                        InstanceRegistry.GetContentTypesProvider().RenderElement(worksheet, layout, element);

                    // Moves the cursor below the current element set, using the start row and set
                    // height that the renderers record in the layout.
                    layout.CurrentCellRow = layout.LastElementStartRow + layout.CurrentElementSetHeight;
                    if (!element.IsFloated)
                        layout.CurrentCellRow += element.RowSpacingAfter;
                }
                if (layout.HiddenColumnsCount > 0)
                {
                    // One column per hidden column past the widest column gets a fixed width; with
                    // MaxCurrentCellColumn 10 and a count of 2, columns 11 and 12 are set.
                    for (var columnOffset = 1; columnOffset <= layout.HiddenColumnsCount; columnOffset++)
                        worksheet.Cells.Columns[layout.MaxCurrentCellColumn + columnOffset].Width = EmbeddedBlobReader.ReadDouble(1860);
                }
                if (layout.MaxCurrentCellRowHidden > 0)
                {
                    // Sizes the rows from just above the cursor up to MaxCurrentCellRowHidden
                    // minus the last element's trailing spacing; a cursor of 20, a maximum of 30
                    // and a spacing of 2 give rows 19 through 27.
                    var lastSpacingAfter = sheetInfo.Elements[sheetInfo.Elements.Count - 1].RowSpacingAfter;
                    var firstRow = layout.CurrentCellRow - 1;
                    var endRow = layout.MaxCurrentCellRowHidden - lastSpacingAfter;
                    for (var row = firstRow; row < endRow; row++)
                        worksheet.Cells.Rows[row].Height = EmbeddedBlobReader.ReadDouble(1892);
                }
                // Autofits the indexes the renderers collected in the layout; these calls come
                // after all content is written.
                foreach (var column in layout.UniqueRows)
                    worksheet.AutoFitColumn(column);
                foreach (var row in layout.UniqueColumns)
                    worksheet.AutoFitRow(row);
                sheetIndex++;
            }
            // Runs after every sheet exists, so each worksheet receives the same protection.
            ApplyProtection(workbook, fileStructure.XmlDocument);
            if (isHtml)
            {
                var csaveOptions = new HtmlSaveOptions();
                csaveOptions.HiddenColDisplayType = (HtmlHiddenColDisplayType)EmbeddedBlobReader.ReadInt32(1928);
                csaveOptions.ExportChartImageFormat = ImageFormat.Png;
                workbook.Save(filePath, csaveOptions);
                // The saved HTML is then rewritten in place, together with any companion folder.
                CleanUpHtmlOutput(filePath);
            }
            else
                workbook.Save(filePath);
        }

        /// <summary>
        /// Leaves the workbook unprotected when the protection node is missing or its value is
        /// empty. Once a value is present, a password node is required, or an ArgumentException is
        /// thrown. The value must match one of five strings exactly: one means no protection, four
        /// map to a ProtectionType, and any other value throws.
        /// </summary>
        void ApplyProtection(Workbook workbook,
            XmlDocument document)
        {
            var namespaceManager = new XmlNamespaceManager(document.NameTable);
            namespaceManager.AddNamespace(EmbeddedStringReader.ReadString(1782), EmbeddedStringReader.ReadString(72));
            var protectionNode = document.SelectSingleNode(EmbeddedStringReader.ReadString(1789),
                namespaceManager);
            if (protectionNode == null)
                return;
            if (string.IsNullOrEmpty(protectionNode.Value))
                return;
            var passwordNode = document.SelectSingleNode(EmbeddedStringReader.ReadString(1830), namespaceManager);
            if (passwordNode == null)
                throw new ArgumentException(EmbeddedStringReader.ReadString(1893));
            var password = passwordNode.Value;
            var protectionValue = protectionNode.Value;
            ProtectionType protectionType;
            if (protectionValue == EmbeddedStringReader.ReadString(1972))
                return;
            else if (protectionValue == EmbeddedStringReader.ReadString(1981))
                protectionType = ProtectionType.All;
            else if (protectionValue == EmbeddedStringReader.ReadString(1988))
                protectionType = ProtectionType.Contents;
            else if (protectionValue == EmbeddedStringReader.ReadString(2005))
                protectionType = ProtectionType.Objects;
            else if (protectionValue == EmbeddedStringReader.ReadString(2020))
                protectionType = ProtectionType.Scenarios;
            else
                throw new ArgumentException(EmbeddedStringReader.ReadString(2039));
            foreach (var sheet in workbook.Worksheets)
                sheet.Protect(protectionType, password, null);
        }

        /// <summary>
        /// Predicate for LastOrDefault: it is true only for group tables whose HeaderRow is set.
        /// </summary>
        bool HasHeaderRow(ElementInfo element)
        {
            var table = element as GroupTableInfo;
            return (table == null) ? false : (table.HeaderRow != null);
        }

        /// <summary>
        /// Converts the zero-based cursor to a one-based row range; CurrentCellRow 4 with RowSpan 2
        /// gives rows 5 to 6. Throws when there is no header row.
        /// </summary>
        static void SetPrintTitleRows(SheetLayoutState layout,
            GroupTableInfo table, Worksheet worksheet)
        {
            if (table.HeaderRow == null)
            {
                throw new InvalidProgramException(EmbeddedStringReader.ReadString(2054));
            }
            var startRow = layout.CurrentCellRow;
            var rowSpan = table.HeaderRow.RowSpan;
            worksheet.PageSetup.PrintTitleRows = string.Format(EmbeddedStringReader.ReadString(2107),
                startRow + 1, startRow + rowSpan);
        }

        string ReplaceKnownToken(string text)
        {
            // Plain, case-sensitive replacement of every occurrence, with no regex involved.
            return text.Replace(EmbeddedStringReader.ReadString(2126), EmbeddedStringReader.ReadString(2135));
        }

        string RemoveKnownToken(string text)
        {
            return text.Replace(EmbeddedStringReader.ReadString(2142), "");
        }

        /// <summary>
        /// The two pattern passes put the same replacement in place of each match. A third pass
        /// then builds each replacement with FormatMatch, and it sees the text the first two passes
        /// produced, so the order matters.
        /// </summary>
        string RewriteMarkup(string text)
        {
            string firstPattern, secondPattern;
            firstPattern = EmbeddedStringReader.ReadString(2282);
            secondPattern = EmbeddedStringReader.ReadString(2375);
            var result = Regex.Replace(text, firstPattern, EmbeddedStringReader.ReadString(2505));
            result = Regex.Replace(result, secondPattern, EmbeddedStringReader.ReadString(2505));
            var evaluatorPattern = EmbeddedStringReader.ReadString(2544);
            var input = result;
            var pattern = evaluatorPattern;

            if (matchEvaluator == null)
            {
                matchEvaluator = new MatchEvaluator(FormatMatch);
            }

            result = Regex.Replace(
                input, 
                pattern, 
                matchEvaluator);
            return result;
        }

        void CleanUpHtmlFile(string filePath)
        {
            // Loads the whole file into memory, then applies the replacement, the removal and the
            // regex rewrite in that order before overwriting the file.
            var text = File.ReadAllText(filePath);
            text = RewriteMarkup(RemoveKnownToken(ReplaceKnownToken(text)));
            File.WriteAllText(filePath, text);
        }

        void ReplaceTokensInFile(string filePath)
        {
            // The list file gets only the literal replacement, not the removal or the markup
            // rewrite.
            var text = File.ReadAllText(filePath);
            text = ReplaceKnownToken(text);
            File.WriteAllText(filePath, text);
        }

        /// <summary>
        /// Cleans the main file, then looks beside it for a companion folder whose name is built
        /// from the file name without its extension. If that folder is missing, only the main file
        /// is changed.
        /// </summary>
        void CleanUpHtmlOutput(string filePath)
        {
            CleanUpHtmlFile(filePath);
            var fileName = Path.GetFileNameWithoutExtension(filePath);
            var directory = Path.GetDirectoryName(filePath);
            var filesDirectory = Path.Combine(directory, string.Format(EmbeddedStringReader.ReadString(2820), fileName));
            if (Directory.Exists(filesDirectory))
            {
                var listFile = Path.Combine(filesDirectory, EmbeddedStringReader.ReadString(2839));
                if (File.Exists(listFile))
                {
                    ReplaceTokensInFile(listFile);
                }
                foreach (var file in Directory.GetFiles(filesDirectory, EmbeddedStringReader.ReadString(2868)))
                    CleanUpHtmlFile(file);
            }
        }

        void UpdateMaxColumn(WorksheetInfo sheetInfo,
            SheetLayoutState layout)
        {
            var maxColumn = HelperUtilities.GetMaxColumn(sheetInfo);
            // Adds the sheet's widest column to the layout's current end column.
            layout.MaxCurrentCellColumn = layout.LastElementEndColumn + maxColumn;
        }

        /// <summary>
        /// Puts the named group's captured text into a format string; a group that did not take
        /// part in the match adds an empty string.
        /// </summary>
        static string FormatMatch(Match match) => string.Format(EmbeddedStringReader.ReadString(2879), match.Groups[EmbeddedStringReader.ReadString(2940)]);
    }
}
