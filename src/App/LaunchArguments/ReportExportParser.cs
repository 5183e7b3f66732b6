/*
 * Turns the value keyed by /export-report: into a report format, optional XSLT details and a
 * no-launch flag, then writes them back in the same order. Parsing first strips a trailing
 * :nolaunch, then splits the rest on colons. The upper-cased first part is mapped to a format, and
 * only the XSLT format reads the extension and stylesheet path that follow. Serialize reverses
 * this: format name, XSLT part when relevant, then :nolaunch last, all in one quoted argument.
 */
using System;
using NormeRex.CommandLine;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Reporting;
using ReportFormat = NormeRex.PlugIns.Reporting.ReportFormat;
namespace App.LaunchArguments
{
    internal class ReportExportParser : StringValueParserBase<AnalysisLaunchParameters>, IKeyedArgumentParser, IArgumentSerializer<AnalysisLaunchParameters>
    {
        private const string NoLaunchFlag = ":nolaunch";
        private readonly string key = "/export-report:";
        public ReportExportParser()
        {
        }
        protected override string Key
        {
            get { return key; }
        }
        protected override void ParseValue(string value, AnalysisLaunchParameters parameters)
        {
            // The flag is removed before splitting, so it never ends up inside the XSLT file path
            // part.
            parameters.ReportNoLaunch = TrimNoLaunchFlag(ref value);
            string reportValue = value;
            char[] separators = CharArrayFactory.CreateCharArray(1);
            separators[0] = ':';
            // The limit of three keeps later colons in the last part. "xslt1:html:C:\t.xsl" splits
            // into xslt1, html and C:\t.xsl, so the drive colon survives.
            string[] parts = reportValue.Split(separators, 3);
            parameters.ReportFormat = ParseReportFormat(parts[0].ToUpperInvariant());
            // Non-XSLT formats return here, so any text after their first colon is ignored.
            if (parameters.ReportFormat != ReportFormat.XSLT)
            {
                return;
            }
            // A bare "xslt1" has one part, so neither XSLT property is set.
            if (ArrayLengthUtilities.GetArrayLength(parts) > 1)
            {
                parameters.XsltOutputExtension = parts[1];
            }
            if (ArrayLengthUtilities.GetArrayLength(parts) > 2)
            {
                parameters.XsltFilePath = parts[2];
            }
        }
        private bool TrimNoLaunchFlag(ref string value)
        {
            return this.TrimTrailingFlag(NoLaunchFlag, ref value);
        }
        /// <summary>
        /// Expects upper-case input; any unknown name gives None, which Serialize then drops.
        /// </summary>
        private ReportFormat ParseReportFormat(string format)
        {
            if (StringEqualityHelper.AreEqual(format, "PDF"))
            {
                return ReportFormat.PDF;
            }
            if (StringEqualityHelper.AreEqual(format, "XLSX"))
            {
                return ReportFormat.XLSX;
            }
            if (StringEqualityHelper.AreEqual(format, "DOCX"))
            {
                return ReportFormat.DOCX;
            }
            if (StringEqualityHelper.AreEqual(format, "XML"))
            {
                return ReportFormat.XML;
            }
            if (StringEqualityHelper.AreEqual(format, "XSLT1"))
            {
                return ReportFormat.XSLT;
            }
            return ReportFormat.None;
        }
        public string Serialize(AnalysisLaunchParameters model)
        {
            if (model.ReportFormat == ReportFormat.None)
            {
                return "";
            }
            // The four pieces are joined and then quoted as one argument, so a path containing
            // spaces stays in a single token.
            return base.EnQuote(StringConcatenator4.Concatenate(Key, GetFormatName(model), GetXsltPart(model), GetNoLaunchPart(model)));
        }
        private static string GetFormatName(AnalysisLaunchParameters model)
        {
            if (model.ReportFormat != ReportFormat.XSLT)
            {
                // The enum name is lower-cased, for example PDF becomes pdf, which
                // ParseReportFormat upper-cases again when read back.
                return model.ReportFormat.ToString().ToLower();
            }
            // XSLT is written as xslt1 because that is the only spelling ParseReportFormat accepts
            // for it.
            return "xslt1";
        }
        private static string GetXsltPart(AnalysisLaunchParameters model)
        {
            if (model.ReportFormat != ReportFormat.XSLT)
            {
                return "";
            }
            // This yields ":html:C:\t.xsl" for the earlier example, matching the split order used
            // in ParseValue.
            return StringConcatenator4.Concatenate(":", model.XsltOutputExtension, ":", model.XsltFilePath);
        }
        private static string GetNoLaunchPart(AnalysisLaunchParameters model)
        {
            if (!model.ReportNoLaunch)
            {
                return "";
            }
            // This is appended last, matching the trailing position that TrimNoLaunchFlag removes.
            return NoLaunchFlag;
        }
    }
}
