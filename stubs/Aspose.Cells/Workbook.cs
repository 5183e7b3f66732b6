// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System;
using System.IO;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    /// <summary>
    /// A workbook. The cells live in a ClosedXML workbook; an .xls file is read through NPOI and
    /// a text file (CSV or tab separated) is parsed, both into the same ClosedXML model.
    /// </summary>
    public class Workbook : IDisposable
    {
        private Style defaultStyle;

        public Workbook()
        {
            this.Book = new XLWorkbook();
            this.Book.AddWorksheet("Sheet1");
            this.Worksheets = new WorksheetCollection(this);
        }

        public Workbook(string file)
        {
            if (file == null)
                throw new ArgumentNullException(nameof(file));
            using (var stream = File.OpenRead(file))
            {
                this.Book = WorkbookLoader.Load(stream, Path.GetExtension(file));
            }

            this.Worksheets = new WorksheetCollection(this);
        }

        public Workbook(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            this.Book = WorkbookLoader.Load(stream, null);
            this.Worksheets = new WorksheetCollection(this);
        }

        internal XLWorkbook Book { get; private set; }

        public WorksheetCollection Worksheets { get; }

        /// <summary>
        /// The style every cell starts with. Changes made to it (e.g. to its font) apply to the
        /// whole workbook at once.
        /// </summary>
        public Style DefaultStyle
        {
            get
            {
                if (this.defaultStyle == null)
                {
                    this.defaultStyle = Style.FromXL(this.Book.Style, this);
                    this.defaultStyle.Changed = this.ApplyDefaultStyle;
                }

                return this.defaultStyle;
            }
            set
            {
                var style = value.Clone();
                style.Changed = this.ApplyDefaultStyle;
                this.defaultStyle = style;
                this.ApplyDefaultStyle();
            }
        }

        private void ApplyDefaultStyle()
        {
            this.defaultStyle.ApplyTo(this.Book.Style);
            foreach (var sheet in this.Book.Worksheets)
                this.defaultStyle.ApplyTo(sheet.Style);
        }

        public Style CreateBuiltinStyle(BuiltinStyleType type)
        {
            return Style.FromXL(this.Book.Style, this);
        }

        public void Save(string fileName)
        {
            this.Save(fileName, WorkbookWriter.FormatFromExtension(fileName));
        }

        public void Save(string fileName, SaveFormat saveFormat)
        {
            if (fileName == null)
                throw new ArgumentNullException(nameof(fileName));
            if (saveFormat == SaveFormat.Auto)
                saveFormat = WorkbookWriter.FormatFromExtension(fileName);
            using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                WorkbookWriter.Write(this, stream, saveFormat, null);
            }
        }

        public void Save(Stream stream, SaveFormat saveFormat)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            WorkbookWriter.Write(this, stream, saveFormat == SaveFormat.Auto ? SaveFormat.Xlsx : saveFormat, null);
        }

        public void Save(string fileName, SaveOptions saveOptions)
        {
            if (fileName == null)
                throw new ArgumentNullException(nameof(fileName));
            if (saveOptions == null)
                throw new ArgumentNullException(nameof(saveOptions));
            var format = saveOptions.SaveFormat == SaveFormat.Auto ? WorkbookWriter.FormatFromExtension(fileName) : saveOptions.SaveFormat;
            using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                WorkbookWriter.Write(this, stream, format, saveOptions);
            }
        }

        public void Dispose()
        {
            this.Book?.Dispose();
        }
    }
}
