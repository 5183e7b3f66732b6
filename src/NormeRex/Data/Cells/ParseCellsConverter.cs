/*
 * Turns a delimited text stream into an in-memory XLSX workbook: StringDataParser splits it by the
 * settings into rows of strings, and each string goes into the matching cell of the first
 * worksheet.
 */
namespace NormeRex.Data.Cells
{
    using System;
    using System.IO;
    using Aspose.Cells;
    using NormeRex.Data.Import;
    using NormeRex.Data.Xml;

    public class ParseCellsConverter : MarshalByRefObject
    {
        public ParseCellsConverter()
        {
            // Avoid Name Validation Errors *AND* Watermark.
            var license = new License();
            // Runs on every construction, so the license is set before any workbook is built.
            license.SetLicense("Aspose.Total.lic");
        }

        public Stream Convert(Stream original, ImportParseSettings settings)
        {
            if (original is null)
            {
                throw new ArgumentNullException("original");
            }

            var text = StringDataParser.Parse(original, settings);
            var wk = ConstructWorkbookFromCells(text);

            var mem = new MemoryStream();
            wk.Save(mem, SaveFormat.Xlsx);
            // Rewinds so the caller reads the workbook from its first byte.
            mem.Seek(0, SeekOrigin.Begin);

            return mem; // Streamed to client, so we can't dispose!!!
        }

        private Workbook ConstructWorkbookFromCells(string[][] springSeparatedText)
        {
            var wk = new Workbook();

            for (int i = 0; i < springSeparatedText.Length; i++)
            {
                // Each row's own length bounds its columns, so shorter rows leave their trailing
                // cells empty.
                for (int j = 0; j < springSeparatedText[i].Length; j++)
                {
                    wk.Worksheets[0].Cells[i, j].Value = springSeparatedText[i][j];
                }
            }

            return wk;
        }
    }
}
