using System;
using System.IO;
using System.Linq;
using System.Text;
using ClosedXML.Excel;
using DocumentFormat.OpenXml.Packaging;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Logging;
using NormeRex.ReportXmlConversion;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using Xunit;

namespace NormeRex.Tests
{
    public class ReportExport2Tests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ReportExport2Tests_" + Guid.NewGuid().ToString("N"));

        public ReportExport2Tests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        // A results report as the report builders write it: a title text and a table of samples with their results.
        private const string ReportXml =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
            "<Report xmlns=\"http://www.normerex.com/ReportSchema\" FontName=\"Arial\">\n" +
            "  <Text Id=\"Title\">Potency results</Text>\n" +
            "  <GroupTable Id=\"Results\" AutoFitColumns=\"true\">\n" +
            "    <Header DisplayHeaderRow=\"true\">\n" +
            "      <Col>Sample</Col>\n" +
            "      <Col>Potency</Col>\n" +
            "    </Header>\n" +
            "    <Row><Col>S1</Col><Col>1.25</Col></Row>\n" +
            "    <Row><Col>S2</Col><Col>0.875</Col></Row>\n" +
            "  </GroupTable>\n" +
            "</Report>\n";

        // As the desktop's reporting does: the report file is read into the model, then converted to the file asked for.
        private string Convert(FileSaveFormat format, string extension, ConverterEngineType engine = ConverterEngineType.Default, string reportXml = ReportXml)
        {
            var path = Path.Combine(folder, "report.xml");
            File.WriteAllText(path, reportXml, Encoding.UTF8);
            var output = Path.Combine(folder, "report." + extension);
            IXmlReportConverter converter = new XmlConverter(new Log());

            var report = NormeRexObjectSerializer.DeserializeFile<Report>(path);
            converter.Convert(report, new ReportConversionParameters { XmlReportPath = path, OutputFilePath = output, Format = format, EngineType = engine });
            return output;
        }

        [Fact]
        public void ReportXmlBecomesAWorkbookHoldingItsValues()
        {
            var output = Convert(FileSaveFormat.Xlsx, "xlsx");

            using (var book = new XLWorkbook(output))
            {
                // Text of a style other than Normal is indented to leave room for its icon.
                var cells = book.Worksheet(1).CellsUsed().Select(c => c.GetString().Trim()).ToList();
                Assert.Contains("Potency results", cells);
                Assert.Contains("Sample", cells);
                Assert.Contains("S2", cells);
                Assert.Contains(book.Worksheet(1).CellsUsed(), c => c.GetString() == "0.875" || (c.DataType == XLDataType.Number && c.GetDouble() == 0.875));
            }
        }

        [Fact]
        public void CellsOfTheReportAreWrittenByAddressNumbersAsNumbersUnlessKeptAsText()
        {
            var xml = "<Report xmlns=\"http://www.normerex.com/ReportSchema\" xmlns:x=\"http://www.normerex.com/ReportExcelRender\">" +
                      "<x:Cells><x:Cell Target=\"B5\" Value=\"1.50\" Bold=\"true\" /><x:Cell Target=\"C5\" Value=\"007\" FormatAsText=\"true\" />" +
                      "<x:Cell Target=\"D5\" Value=\"Plate 1\" /></x:Cells></Report>";

            using (var book = new XLWorkbook(Convert(FileSaveFormat.Xlsx, "xlsx", reportXml: xml)))
            {
                var sheet = book.Worksheet(1);
                Assert.Equal(XLDataType.Number, sheet.Cell("B5").DataType);
                Assert.Equal(1.5, sheet.Cell("B5").GetDouble());
                Assert.Equal("1.50", sheet.Cell("B5").GetFormattedString());
                Assert.True(sheet.Cell("B5").Style.Font.Bold);
                Assert.Equal(XLDataType.Text, sheet.Cell("C5").DataType);
                Assert.Equal("007", sheet.Cell("C5").GetString());
                Assert.Equal("Plate 1", sheet.Cell("D5").GetString());
            }
        }

        [Fact]
        public void XyDataOfACellStandsOneMatrixRowUnderTheOther()
        {
            // Four points over three matrix columns take two rows, the second holding the fourth point.
            var xml = "<Report xmlns=\"http://www.normerex.com/ReportSchema\"><GroupTable Id=\"Xy\"><Header><Col>Sample</Col><Col>Points</Col></Header>" +
                      "<Row><Col>S1</Col><Col><Rep><XYData RepMatrixColumns=\"3\"><Chunk>1</Chunk><Chunk>2</Chunk><Chunk>3</Chunk><Chunk>4</Chunk></XYData></Rep></Col></Row>" +
                      "<Row><Col>S2</Col><Col>5</Col></Row></GroupTable></Report>";

            using (var book = new XLWorkbook(Convert(FileSaveFormat.Xlsx, "xlsx", reportXml: xml)))
            {
                var s1 = book.Worksheet(1).CellsUsed().First(c => c.GetString() == "S1");
                Assert.Equal("1 2 3", s1.CellRight().GetString().Trim());
                Assert.Equal("4", s1.CellBelow().CellRight().GetString().Trim());
                Assert.Equal("S2", s1.CellBelow(2).GetString());
            }

            // In a Word table the points fill the replicate's own cell, with no extra cell beside it.
            using (var doc = WordprocessingDocument.Open(Convert(FileSaveFormat.Docx, "docx", reportXml: xml), false))
            {
                var cell = doc.MainDocumentPart.Document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.TableCell>().Last(c => c.InnerText.Contains("1 2 3"));
                Assert.Single(cell.Parent.Elements<DocumentFormat.OpenXml.Wordprocessing.TableCell>());
            }
        }

        [Fact]
        public void ReportXmlBecomesAWordDocumentHoldingItsValues()
        {
            var output = Convert(FileSaveFormat.Docx, "docx");

            using (var doc = WordprocessingDocument.Open(output, false))
            {
                var text = doc.MainDocumentPart.Document.Body.InnerText;
                Assert.Contains("Potency results", text);
                Assert.Contains("Sample", text);
                Assert.Contains("S1", text);
                Assert.Contains("1.25", text);
            }
        }

        [Fact]
        public void ReportXmlBecomesAPdf()
        {
            // As the programs ask it: the engine is the converter's own choice for PDF.
            var output = Convert(FileSaveFormat.Pdf, "pdf");

            var text = PdfText(output);
            Assert.Contains("Potency results", text);
            Assert.Contains("Sample", text);
            Assert.Contains("0.875", text);
        }

        [Fact]
        public void AStyledTextIsExportedWithItsIcon()
        {
            // As advice and validation texts are written: the style puts its stock icon beside the text.
            var xml = "<Report xmlns=\"http://www.normerex.com/ReportSchema\"><Text Id=\"Advice\" Style=\"Warning\">Check the blanks</Text></Report>";

            using (var book = new XLWorkbook(Convert(FileSaveFormat.Xlsx, "xlsx", reportXml: xml)))
            {
                Assert.Contains(book.Worksheet(1).CellsUsed(), c => c.GetString().Trim() == "Check the blanks");
                Assert.Single(book.Worksheet(1).Pictures);
            }

            using (var doc = WordprocessingDocument.Open(Convert(FileSaveFormat.Docx, "docx", reportXml: xml), false))
            {
                Assert.Contains("Check the blanks", doc.MainDocumentPart.Document.Body.InnerText);
                Assert.Single(doc.MainDocumentPart.ImageParts);
            }

            var pdf = Convert(FileSaveFormat.Pdf, "pdf", reportXml: xml);
            Assert.Contains("Check the blanks", PdfText(pdf));
            using (var document = PdfReader.Open(pdf, PdfDocumentOpenMode.Import))
            {
                Assert.Contains(document.Pages[0].Resources.Elements.GetDictionary("/XObject").Elements.Values,
                    x => ((PdfSharp.Pdf.Advanced.PdfReference)x).Value is PdfSharp.Pdf.PdfDictionary image && image.Elements.GetName("/Subtype") == "/Image");
            }
        }

        // The text shown on the PDF's pages: the strings of its Tj/TJ operators (the fonts are WinAnsi encoded).
        internal static string PdfText(string path)
        {
            var text = new StringBuilder();
            using (var document = PdfReader.Open(path, PdfDocumentOpenMode.Import))
            {
                foreach (var page in document.Pages)
                {
                    foreach (var op in ContentReader.ReadContent(page).OfType<COperator>().Where(o => o.OpCode.Name == "Tj" || o.OpCode.Name == "TJ"))
                    {
                        var strings = op.Operands[0] is CArray array ? array.OfType<CString>() : op.Operands.OfType<CString>();
                        foreach (var value in strings)
                            text.Append(value.Value);
                        text.Append(' ');
                    }
                }
            }
            return text.ToString();
        }

        [Fact]
        public void ReportXmlBecomesSlidesHoldingItsValues()
        {
            var output = Convert(FileSaveFormat.Pptx, "pptx");

            using (var presentation = PresentationDocument.Open(output, false))
            {
                var text = string.Join(" ", presentation.PresentationPart.SlideParts.Select(p => p.Slide.InnerText));
                Assert.Contains("Potency results", text);
                Assert.Contains("Sample", text);
                Assert.Contains("0.875", text);
            }
        }

        [Fact]
        public void ReportXmlBecomesAnHtmlPage()
        {
            // The table floats beside the title, and the page's own snippet closes the body.
            var xml = ReportXml.Replace("<GroupTable ", "<GroupTable h:HtmlFloat=\"true\" xmlns:h=\"http://www.normerex.com/ReportHtmlRender\" ")
                .Replace("</Report>", "<h:HtmlPage xmlns:h=\"http://www.normerex.com/ReportHtmlRender\"><h:Body h:Insert=\"After\"><p>Footnote</p></h:Body></h:HtmlPage></Report>");
            var text = File.ReadAllText(Convert(FileSaveFormat.HTMLPage, "html", ConverterEngineType.HTML, xml));

            Assert.Contains("Potency results", text);
            Assert.Contains("S2", text);
            Assert.Contains("0.875", text);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(text, "Footnote"));
            Assert.True(text.LastIndexOf("</table>") < text.IndexOf("Footnote") && text.IndexOf("Footnote") < text.IndexOf("</body>"));
        }

        [Fact]
        public void TheWorkbookEngineRefusesAWordFormat()
        {
            var error = Assert.Throws<FormatException>(() => Convert(FileSaveFormat.Docx, "docx", ConverterEngineType.Excel));

            Assert.Contains("Docx", error.Message);
            Assert.False(File.Exists(Path.Combine(folder, "report.docx")));
        }
    }
}
