/*
 * Produces the XML export by copying the report file's text with its default namespace removed.
 * Any failure is logged and turned into a generic error outcome.
 */
using System;
using NormeRex.PlugIns;

namespace ImportWizard
{
    internal class NamespaceExportStrategy : ExportStrategyBase
    {
        public NamespaceExportStrategy(IDependencyContainer container) : base(container)
        {
        }

        protected override ExportOutcome CreateExportResult(string path, ExportRequest args)
        {
            // The generated sandbox path is the destination, and on success it is also the path
            // the outcome carries.
            if (CreatePdfFileFromXmlFile(args.ReportFilePath, path))
            {
                return ExportOutcome.ForFilePath(path);
            }

            return ExportOutcome.ForError(StringToRichTextMessageConverter.ToRichText(@"Failed to export report."));
        }

        private bool CreatePdfFileFromXmlFile(string sourceFile, string destinationPath)
        {
            // Any exception while reading, rewriting or writing is logged with its source file and
            // reported as false, never passed to the caller.
            try
            {
                string toBeTransformed = System.IO.File.ReadAllText(sourceFile);
                toBeTransformed = NormeRex.Data.Persistence.XmlMigrator.RemoveReportDefaultNamespace(toBeTransformed);
                // WriteAllText writes UTF-8 without a byte order mark, so the output uses that
                // encoding whatever the source file used.
                System.IO.File.WriteAllText(destinationPath, toBeTransformed);

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(string.Concat("Failed to export report file ", sourceFile, ". Details:\r\n"), ex);
                return false;
            }
        }
    }
}
