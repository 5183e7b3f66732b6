// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using System;
using System.IO;
using System.Linq;
using Aspose.Words.Internal;
using Aspose.Words.Rendering;
using Aspose.Words.Saving;
using Aspose.Words.Settings;

namespace Aspose.Words
{
    /// <summary>
    /// A word-processing document: sections holding a body and headers/footers, which hold
    /// paragraphs and tables. It is read from and saved to .docx by DocumentFormat.OpenXml and
    /// saved to PDF by PDFsharp.
    /// </summary>
    public class Document : DocumentBase
    {
        private int nextId;

        /// <summary>A blank document: one section whose body holds one empty paragraph.</summary>
        public Document()
        {
            var section = new Section(this);
            this.AppendChild(section);
            section.AppendChild(new Body(this));
            section.Body.AppendChild(new Paragraph(this));
            this.CompatibilityOptions = new CompatibilityOptions();
        }

        /// <summary>Reads a .docx document from the stream.</summary>
        public Document(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            this.CompatibilityOptions = new CompatibilityOptions();
            DocxReader.Read(stream, this);
        }

        public override NodeType NodeType
        {
            get { return NodeType.Document; }
        }

        public ChildNodeCollection<Section> Sections
        {
            get { return new ChildNodeCollection<Section>(this); }
        }

        public Section FirstSection
        {
            get { return this.Children.OfType<Section>().FirstOrDefault(); }
        }

        public Section LastSection
        {
            get { return this.Children.OfType<Section>().LastOrDefault(); }
        }

        /// <summary>The text of the whole document, with find and replace.</summary>
        public Range Range
        {
            get { return new Range(this); }
        }

        public CompatibilityOptions CompatibilityOptions { get; private set; }

        internal ProtectionType ProtectionType { get; private set; }

        internal string ProtectionPassword { get; private set; }

        /// <summary>The styles part of the .docx the document was read from, kept for saving.</summary>
        internal string StylesXml { get; set; }

        /// <summary>The numbering part of the .docx the document was read from, kept for saving.</summary>
        internal Lists.NumberingDefinitions Numbering { get; set; }

        /// <summary>Protects the document; Word then asks for the password to lift the protection.</summary>
        public void Protect(ProtectionType type, string password)
        {
            this.ProtectionType = type;
            this.ProtectionPassword = password;
        }

        /// <summary>Appends the sections of another document (copies of them) at the end of this one.</summary>
        public void AppendDocument(Document srcDoc, ImportFormatMode importFormatMode)
        {
            if (srcDoc == null)
                throw new ArgumentNullException(nameof(srcDoc));
            foreach (var section in srcDoc.Sections)
                this.AppendChild(section.Clone(true));
            if (this.StylesXml == null)
                this.StylesXml = srcDoc.StylesXml;
        }

        /// <summary>Size of a page (zero-based index) as laid out for printing.</summary>
        public PageInfo GetPageInfo(int pageIndex)
        {
            var pages = PageLayout.Run(this).Pages;
            if (pageIndex < 0 || pageIndex >= pages.Count)
                throw new ArgumentOutOfRangeException(nameof(pageIndex));
            return new PageInfo(pages[pageIndex].Width, pages[pageIndex].Height);
        }

        public SaveOutputParameters Save(string fileName, SaveFormat saveFormat)
        {
            if (fileName == null)
                throw new ArgumentNullException(nameof(fileName));
            using (var stream = new MemoryStream())
            {
                var result = this.Save(stream, saveFormat);
                File.WriteAllBytes(fileName, stream.ToArray());
                return result;
            }
        }

        internal SaveOutputParameters Save(Stream stream, SaveFormat saveFormat)
        {
            switch (saveFormat)
            {
                case SaveFormat.Docx:
                case SaveFormat.Docm:
                case SaveFormat.Dotx:
                case SaveFormat.Dotm:
                case SaveFormat.FlatOpc:
                case SaveFormat.FlatOpcMacroEnabled:
                case SaveFormat.FlatOpcTemplate:
                case SaveFormat.FlatOpcTemplateMacroEnabled:
                    return new SaveOutputParameters(DocxWriter.Write(this, stream, saveFormat));
                case SaveFormat.Pdf:
                    PdfRenderer.Write(this, stream);
                    return new SaveOutputParameters("application/pdf");
                case SaveFormat.Text:
                    var text = this.GetText().Replace("\r", Environment.NewLine).Replace("\a", "\t").Replace("\f", Environment.NewLine);
                    var bytes = System.Text.Encoding.UTF8.GetBytes(text);
                    stream.Write(bytes, 0, bytes.Length);
                    return new SaveOutputParameters("text/plain");
                case SaveFormat.Html:
                    HtmlWriter.Write(this, stream);
                    return new SaveOutputParameters("text/html");
                default:
                    throw new NotSupportedException($"The stand-in for Aspose.Words does not write {saveFormat} files.");
            }
        }

        internal int NextId()
        {
            return this.nextId++;
        }
    }
}
