/*
 * Runs an XSLT stylesheet over a report XML file and writes the result to an output file.
 * TryExport first walks an ordered list of path checks and stops at the first one that fails,
 * returning its message. Otherwise it parses the report text into an XPathDocument, compiles the
 * stylesheet, picks an output encoding and streams the transform through an XmlWriter opened on
 * the output path. Exceptions during export are logged and turned into a short message. The three
 * paths are fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using NormeRex.Common;
using NormeRex.Data.Persistence;

namespace Support
{
    internal partial class XsltExporter
    {
        private readonly string reportPath;
        private readonly string outputFilepath;
        private readonly string transformationFile;

        public XsltExporter(string reportFile, string outputFilepath, string transformationFile)
        {
            this.reportPath = reportFile;
            this.outputFilepath = outputFilepath;
            this.transformationFile = transformationFile;
        }

        /// <summary>
        /// Optional fallback; when it is null, DetermineDefaultEncoding falls back to UTF-8.
        /// </summary>
        public Encoding DefaultEncoding { get; set; }

        private Encoding DetermineDefaultEncoding () => DefaultEncoding ?? Encoding.UTF8;

        /// <summary>
        /// On success errorMessage stays null, because ValidateInput assigns null when no check
        /// fails and nothing reassigns it afterwards.
        /// </summary>
        public bool TryExport(out string errorMessage)
        {
            if (!ValidateInput(out errorMessage)) return false;
            try
            {
                ExportToXsltFile();
                return true;
            }
            catch (XsltException e)
            {
                // XsltException is caught before the general Exception, so stylesheet compile and
                // run errors get a message that points at the XSLT document.
                errorMessage = "The XSLT export failed. Please review your XSLT document.";
                Logger.Error("The XSLT export failed.", e);
                return false;
            }
            catch (Exception e)
            {
                errorMessage = "The XSLT export failed.";
                Logger.Error("The XSLT export failed.", e);
                return false;
            }
        }

        private void ExportToXsltFile()
        {
            XPathDocument doc = GetReportDocument();
            XslCompiledTransform transform = GetTransform();
            Encoding encoding = DetermineEncoding(transform);
            // Disposing the writer closes the output file; Flush pushes buffered output out before
            // that.
            using (XmlWriter writer = GetWriter(encoding))
            {
                // Passing null as the argument list means the stylesheet receives no parameters.
                transform.Transform(doc, null, writer);
                writer.Flush();
            }
        }

        private XmlWriter GetWriter(Encoding encoding)
        {
            // Auto conformance lets the writer accept either a whole document or a fragment from
            // the stylesheet. Replace rewrites newlines in the output to Environment.NewLine.
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Encoding = encoding,
                OmitXmlDeclaration = true,
                NewLineChars = Environment.NewLine,
                NewLineHandling = NewLineHandling.Replace,
                ConformanceLevel = ConformanceLevel.Auto
            };
            return XmlWriter.Create(outputFilepath, settings);
        }

        private XPathDocument GetReportDocument()
        {
            // The whole report is read into memory and passed through
            // XmlMigrator.RemoveReportDefaultNamespace before parsing. Disposing the reader
            // afterwards is fine because XPathDocument parses everything in its constructor.
            using (StringReader sr = new StringReader(XmlMigrator.RemoveReportDefaultNamespace(File.ReadAllText(reportPath))))
            {
                return new XPathDocument(sr);
            }
        }

        private XslCompiledTransform GetTransform()
        {
            XslCompiledTransform transform = new XslCompiledTransform();
            // Load compiles the stylesheet, so errors in it surface here as XsltException.
            transform.Load(transformationFile);
            return transform;
        }

        private Encoding DetermineEncoding(XslCompiledTransform transform)
        {
            // When OriginalEncodingCanBeObtained is false, DefaultEncoding or UTF-8 is used.
            // Otherwise the encoding comes from the compiled stylesheet's output settings.
            if (!OriginalEncodingCanBeObtained()) return DetermineDefaultEncoding();
            return transform.OutputSettings.Encoding;
        }

        private XmlDocument GetXsltDocument()
        {
            XmlDocument xslt = new XmlDocument();
            xslt.Load(transformationFile);
            return xslt;
        }

        private XmlNamespaceManager GetXslNamespaceManager(XmlDocument xslt)
        {
            XmlNamespaceManager manager = new XmlNamespaceManager(xslt.NameTable);
            manager.AddNamespace("xsl", "http://www.w3.org/1999/XSL/Transform");
            return manager;
        }

        private bool ValidateInput(out string errorMessage)
        {
            var validators = GetErrorMessageAndValidatorPairs();
            // FirstOrDefault pulls the lazy sequence one item at a time, so the checks run in
            // order and stop at the first failure. For example, an empty report path yields
            // "Please specify report file." without File.Exists ever being called.
            var failedValidator = validators.FirstOrDefault(v => !v.IsSatisfied);
            errorMessage = failedValidator?.ErrorMessage;
            return failedValidator == null;
        }

        /// <summary>
        /// Each existence check comes after its "is set" check, so a missing path reports as
        /// unspecified rather than as nonexistent.
        /// </summary>
        private IEnumerable<ValidationError> GetErrorMessageAndValidatorPairs()
        {
            yield return new ValidationError(ReportFilepathIsSet, "Please specify report file.");
            yield return new ValidationError(ReportFileExists,    "Report file does not exist.");
            yield return new ValidationError(ExportFilepathIsSet, "Please specify output file path.");
            yield return new ValidationError(XsltFilepathIsSet,   "Please specify XSLT transformation file.");
            yield return new ValidationError(XsltFileExists,      "XSLT transformation file does not exist.");
        }

        private bool ReportFilepathIsSet()  => !string.IsNullOrEmpty(reportPath);
        private bool ReportFileExists()     => File.Exists(reportPath);
        private bool ExportFilepathIsSet()  => !string.IsNullOrEmpty(outputFilepath);
        private bool XsltFilepathIsSet()    => !string.IsNullOrEmpty(transformationFile);
        private bool XsltFileExists()       => File.Exists(transformationFile);

        /// <summary>
        /// Pairs a check with its message. IsSatisfied reruns the check on every read.
        /// </summary>
        private class ValidationError
        {
            private readonly Func<bool> validate;
            private readonly string errorMessage;

            public ValidationError(Func<bool> validate, string errorMessage)
            {
                this.errorMessage = errorMessage;
                this.validate = validate;
            }

            public bool IsSatisfied => validate.Invoke();
            public string ErrorMessage => errorMessage;
        }
    }
}
