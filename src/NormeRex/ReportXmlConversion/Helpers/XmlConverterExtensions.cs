/*
 * Maps FileSaveFormat values to converter engine types and to file extensions, and back.
 * GetEngineType and ConvertToEngineType both ask the Word, Slides and Excel exporters whether they
 * accept a format: the first picks by a fixed priority, and the second requires exactly one engine
 * to accept it. GetApplicableFormats lists an engine's formats by matching member names of the
 * Aspose SaveFormat enums against FileSaveFormat. GetExtension and GetSaveFormatForExtension
 * translate between formats and extension strings, and AddExtensionToFileName uses GetExtension to
 * build an output file name.
 */
using NormeRex.Data;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using ReportExport;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using SaveFileFormatExcel = Aspose.Cells.SaveFormat;
using SaveFileFormatWord = Aspose.Words.SaveFormat;
using SaveFileFormatSlides = Aspose.Slides.Export.SaveFormat;

namespace NormeRex.ReportXmlConversion.Helpers
{
    public static class XmlConverterExtensions
    {

        /// <summary>
        /// Checks by priority: Word first, then Slides, and any format neither accepts falls back
        /// to Excel without asking the Excel exporter, so a format accepted by both Word and Slides
        /// yields Word.
        /// </summary>
        public static ConverterEngineType GetEngineType(this FileSaveFormat saveFormat)
        {
            if (ReportDocumentBuilder.IsSaveFormatValid(saveFormat))
            {
                return ConverterEngineType.Word;
            }
            if (PresentationExporter.CanParseSaveFormat(saveFormat))
            {
                return ConverterEngineType.Slides;
            }
            else {
                return ConverterEngineType.Excel;
            }

        }

        /// <summary>
        /// Unlike GetEngineType, this returns an engine only when exactly one of the three
        /// exporters accepts the format; a format accepted by none, or by two or more (for example
        /// by both Excel and Word), yields Default.
        /// </summary>
        public static ConverterEngineType ConvertToEngineType(this FileSaveFormat saveFormat)
        {
            bool excelFormat = ReportWorkbookExporter.IsSaveFormatSupported(saveFormat);
            bool wordFormat = ReportDocumentBuilder.IsSaveFormatValid(saveFormat);
            bool slidesFormat = PresentationExporter.CanParseSaveFormat(saveFormat);

            if (excelFormat && (!wordFormat) && (!slidesFormat))
            {
                return ConverterEngineType.Excel;
            }
            else if ((!excelFormat) && wordFormat && (!slidesFormat))
            {
                return ConverterEngineType.Word;
            }
            else if ((!excelFormat) && (!wordFormat) && slidesFormat)
            {
                return ConverterEngineType.Slides;
            }
            else
            {
                return ConverterEngineType.Default;
            }
        }

        public static string GetExtension(this FileSaveFormat saveFormat)
        {
            // Several formats share one extension, so this mapping cannot be inverted uniquely.
            // Jpeg gives "jpg", which differs from the "jpeg" in GetSaveFormatForExtension.
            string extension = saveFormat switch
            {
                FileSaveFormat.CSV => "csv",
                FileSaveFormat.Excel97To2003 => "xls",
                FileSaveFormat.Html => "html",
                FileSaveFormat.Html_ShapesAsText => "html",
                FileSaveFormat.ODS => "ods",
                FileSaveFormat.Pdf => "pdf",
                FileSaveFormat.SpreadsheetML => "xml",
                FileSaveFormat.TabDelimited => "csv",
                FileSaveFormat.TIFF => "tiff",
                FileSaveFormat.Xlsb => "xlsb",
                FileSaveFormat.Xlsm => "xlsm",
                FileSaveFormat.Xlsx => "xlsx",
                FileSaveFormat.Xltm => "xltm",
                FileSaveFormat.Xltx => "xltx",
                FileSaveFormat.XPS => "xps",
                FileSaveFormat.Doc => "doc",
                FileSaveFormat.Dot => "dot",
                FileSaveFormat.Docx => "docx",
                FileSaveFormat.Docm => "docm",
                FileSaveFormat.Dotx => "dotx",
                FileSaveFormat.Dotm => "dotm",
                FileSaveFormat.Rtf => "rtf",
                FileSaveFormat.Xps => "xps",
                FileSaveFormat.XamlFixed => "xaml",
                FileSaveFormat.Swf => "swf",
                FileSaveFormat.Svg => "svg",
                FileSaveFormat.HtmlFixed => "html",
                FileSaveFormat.Mhtml => "mhtml",
                FileSaveFormat.Epub => "epub",
                FileSaveFormat.Odt => "odt",
                FileSaveFormat.Ott => "ott",
                FileSaveFormat.Text => "txt",
                FileSaveFormat.XamlFlow => "xaml",
                FileSaveFormat.XamlFlowPack => "xaml",
                FileSaveFormat.Tiff => "tiff",
                FileSaveFormat.Png => "png",
                FileSaveFormat.Bmp => "bmp",
                FileSaveFormat.Emf => "emf",
                FileSaveFormat.Jpeg => "jpg",
                FileSaveFormat.Ppt => "ppt",
                FileSaveFormat.Pptm => "pptm",
                FileSaveFormat.Pptx => "pptx",
                FileSaveFormat.Pps => "pps",
                FileSaveFormat.Ppsm => "ppsm",
                FileSaveFormat.Ppsx => "ppsx",
                FileSaveFormat.Potm => "potm",
                FileSaveFormat.Potx => "potx",
                FileSaveFormat.HTMLPage => "html",
                FileSaveFormat.HTMLBody => "html",
                FileSaveFormat.Odp => "odp",
                _ => "",
            };

            // A format missing from the switch maps to an empty string, so the result is just ".".
            return "." + extension;
        }
        /// <summary>
        /// Excel, Word and Slides lists are derived by name from the matching Aspose enum, HTML is
        /// a fixed pair, and Default or any other engine gives null rather than an empty array, so
        /// callers must check for null.
        /// </summary>
        public static FileSaveFormat[] GetApplicableFormats(ConverterEngineType engineType)
        {

            return engineType switch
            {
                ConverterEngineType.Excel => LoadApplicableFormats(typeof(SaveFileFormatExcel)),
                ConverterEngineType.Word => LoadApplicableFormats(typeof(SaveFileFormatWord)),
                ConverterEngineType.Slides => LoadApplicableFormats(typeof(SaveFileFormatSlides)),
                ConverterEngineType.HTML => new FileSaveFormat[] { FileSaveFormat.HTMLPage, FileSaveFormat.HTMLBody },
                _ => null,
            };
        }

        public static FileSaveFormat[] GetSaveFormatForExtension(string extension)
        {
            // Keyed by format with the extension as value, so lookups scan values and one
            // extension can return several formats; the table is rebuilt on every call.
            var extensionToFileFormatMapping = new Dictionary<FileSaveFormat, string>
            {
                { FileSaveFormat.CSV, "csv" },
                { FileSaveFormat.Bmp, "bmp" },
                { FileSaveFormat.Docx, "docx" },
                { FileSaveFormat.Doc, "doc" },
                { FileSaveFormat.Docm, "docm" },
                { FileSaveFormat.Dot, "dot" },
                { FileSaveFormat.Dotm, "dotm" },
                { FileSaveFormat.Dotx, "dotx" },
                { FileSaveFormat.Emf, "emf" },
                { FileSaveFormat.Epub, "epub" },
                { FileSaveFormat.Excel97To2003, "xls" },
                { FileSaveFormat.Html, "html" },
                { FileSaveFormat.Html_ShapesAsText, "html"},
                { FileSaveFormat.HtmlFixed, "html" },
                { FileSaveFormat.Jpeg, "jpeg" },
                { FileSaveFormat.Mhtml, "mhtml" },
                { FileSaveFormat.Odt, "odt" },
                { FileSaveFormat.ODS, "ods" },
                { FileSaveFormat.Odp, "odp" },
                { FileSaveFormat.Ott, "ott" },
                { FileSaveFormat.Rtf, "rtf" },
                { FileSaveFormat.Swf, "swf" },
                { FileSaveFormat.SpreadsheetML, "xml" },
                { FileSaveFormat.Svg, "svg" },
                { FileSaveFormat.Text, "txt" },
                { FileSaveFormat.TIFF, "tiff" },
                { FileSaveFormat.TabDelimited, "csv" },
                { FileSaveFormat.Tiff, "tiff" },
                { FileSaveFormat.Pptx, "pptx" },
                { FileSaveFormat.Pdf, "pdf" },
                { FileSaveFormat.Png, "png" },
                { FileSaveFormat.Potm, "potm" },
                { FileSaveFormat.Potx, "potx" },
                { FileSaveFormat.Pps, "pps" },
                { FileSaveFormat.Ppsm, "ppsm" },
                { FileSaveFormat.Ppsx, "ppsx" },
                { FileSaveFormat.Ppt, "ppt" },
                { FileSaveFormat.Pptm, "pptm" },
                { FileSaveFormat.Xlsx, "xlsx" },
                { FileSaveFormat.XPS, "xps" },
                { FileSaveFormat.XamlFlow, "xaml" },
                { FileSaveFormat.XamlFixed, "xaml" },
                { FileSaveFormat.XamlFlowPack, "xaml" },
                { FileSaveFormat.Xlsb, "xlsb" },
                { FileSaveFormat.Xlsm, "xlsm" },
                { FileSaveFormat.Xltm, "xltm" },
                { FileSaveFormat.Xltx, "xltx" }
            };


            var formats = new List<FileSaveFormat>();
            // Matching is exact and case-sensitive and expects no leading dot: "csv" gives CSV and
            // TabDelimited, while ".csv" or "CSV" gives an empty array, never null.
            if (extensionToFileFormatMapping.ContainsValue(extension))
            {

                formats.AddRange(extensionToFileFormatMapping.Where(ce => ce.Value.Equals(extension)).Select(ce => ce.Key));
            }
            return formats.ToArray();
        }

        public static string AddExtensionToFileName(string fileName, FileSaveFormat saveFormat)
        {
            string _fileName = ReportHelpers.RequireNonEmpty(fileName, "fileName");
            string extension = GetExtension(saveFormat);
            // Any directory and the last extension are dropped before the new one is appended,
            // e.g. "C:\out\report.old.xlsx" with Xlsx becomes "report.old.xlsx".
            return Path.GetFileNameWithoutExtension(fileName) + extension;
        }
        /// <summary>
        /// Keeps only the Aspose enum names that also exist in FileSaveFormat (a case-sensitive
        /// name match) and returns FileSaveFormat values, not the Aspose numeric values.
        /// </summary>
        private static FileSaveFormat[] LoadApplicableFormats(Type t)
        {
            string[] names = Enum.GetNames(t);
            var formats = new List<FileSaveFormat>();
            foreach (string name in names)
            {
                if (Enum.IsDefined(typeof(FileSaveFormat), name))
                {
                    var format = (FileSaveFormat)Enum.Parse(typeof(FileSaveFormat), name);
                    formats.Add(format);
                }
            }
            // Excel additionally gets Html_ShapesAsText whatever the name match found.
            if ((t == typeof(SaveFileFormatExcel)))
            {
                formats.Add(FileSaveFormat.Html_ShapesAsText);
            }
            return formats.ToArray();
        }
    }
}
