/*
 * Builds one text block for a report that says whether measurement import certification holds for
 * a given container. GeneratePrivate runs its checks in a fixed order, and the first one that
 * fails picks a red Heading5 warning. Only when every check passes does GetCertificationMessage
 * build a black Heading4 text with the source file name and the certification fields. The message
 * is a format string whose {0} and {1} placeholders are filled with indentation spaces, so any
 * value copied into it must have its braces doubled.
 */
using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace NormeRex.Analysis.Core.Generators
{
    /// <summary>
    /// Generates an import certification report.
    /// </summary>
    public class ImportCertificationGenerator : ReportItemGeneratorBase
    {

        #region Private Fields
        /// <summary>
        /// Supplies the sheet name, title and sheet text height of the produced TextData.
        /// </summary>
        private readonly ImportCertificationReport _reportItem;
        #endregion


        #region Private Static Fields
        /// <summary>
        /// Maps certification metadata names to the labels printed in the report; the indexer
        /// lookup throws KeyNotFoundException for any name not listed here.
        /// </summary>
        private static readonly Dictionary<string, string> _fieldNames = new Dictionary<string, string>
        {
            { "Process", "Origin" },
            { "UserName", "User" },
            { "DateTime", "Created" }
        };
        #endregion


        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ImportCertificationGenerator"/> class.
        /// </summary>
        /// <param name="generatorContext">The <see cref="IGeneratorContext"/> instance.</param>
        /// <param name="reportItem">The <see cref="ImportCertificationReport"/> instance.</param>
        public ImportCertificationGenerator(IGeneratorContext generatorContext, ImportCertificationReport reportItem)
            : base(generatorContext, reportItem, false)
        {
            _reportItem = reportItem;
        }
        #endregion


        #region Protected Override Methods
        /// <summary>
        /// Generates a report table.
        /// </summary>
        protected override IEnumerable<ITableData> GeneratePrivate(int zContainerNum)
        {
            ZContainerNum = zContainerNum;

            string message;
            // These defaults serve every failure branch; only the success branch switches to black
            // Heading4.
            var color = "Red";
            var textStyle = ReportTextStyle.Heading5;
            var metaData = GeneratorContext.GetMetaData();

            // The checks are ordered, so only the first failing condition is logged and reported,
            // even if later ones also fail.
            if (metaData == null || !metaData.Any())
            {
                LogError("Measurement import certification is not configured.");
                message = "{0}Measurement import certification is not configured.\n{0}Authenticity of data is NOT confirmed.";
            }
            else if (!GeneratorContext.GetProcessorData().AnalysisOptions.IsEnhancedSecurityEnabled)
            {
                LogError("Enhanced Security feature is not enabled.");
                message = "{0}Enhanced Security feature is not enabled.\n{0}Authenticity of data is NOT confirmed.";
            }
            else if (!GeneratorContext.GetProcessorData().AnalysisOptions.IsImportRequiredCertificate)
            {
                LogError("Measurement import required certificate.");
                message = "{0}Measurement import certification is not configured.\n{0}Authenticity of data is NOT confirmed.";
            }
            else if (!GeneratorContext.GetProcessorData().AnalysisOptions.IsImportFileCertified)
            {
                LogError("Measurement import is not certified.");
                message = "{0}Measurement import certification is not configured.\n{0}Authenticity of data is NOT confirmed.";
            }
            else
            {
                message = GetCertificationMessage(zContainerNum);
                color = "Black";
                textStyle = ReportTextStyle.Heading4;
            }

            // {0} becomes 20 spaces and {1} 24 spaces, so continuation lines of a wrapped file
            // name sit deeper than the other lines.
            yield return new TextData
            {
                Id = GetReportItemId(zContainerNum),
                SheetName = _reportItem.SheetName.ApplyMacros(zContainerNum),
                Text = string.Format(message, "                    ", "                        ").ApplyMacros(zContainerNum),
                Title = _reportItem.Title.ApplyMacros(zContainerNum),
                Color = color,
                TextStyle = textStyle,
                SheetTextHeight = _reportItem.SheetTextHeight
            };
        }


        /// <summary>
        /// Generates an empty report table.
        /// </summary>
        protected override IEnumerable<ITableData> GenerateEmptyPrivate(int zContainerNum)
        {
            yield return TableData.CreateEmpty<TextData>(GetReportItemId(zContainerNum));
        }
        #endregion


        #region Private Methods
        private string GetCertificationMessage(int zContainerNum)
        {
            var sb = new StringBuilder("{0}Measurement import certification validated.\r\n{0}");
            // Keeps only the entries that hold a data file name; the checks in GeneratePrivate
            // already ensured that metadata is present.
            var metaData = GeneratorContext.GetMetaData().Where(x => x.ShortName.Contains("DataFilename")).ToList();
            // A single file-name entry is shared by all containers; otherwise the zero-based
            // container number picks the entry, e.g. container 2 takes the third one.
            var index = metaData.Count == 1 ? 0 : zContainerNum;
            // The regex adds a line break plus {1} after the first 65 characters, then after every
            // further 61. A 130-character text breaks at 65 and 126, leaving a last line of 4.
            // EscapeBraces also doubles the inserted {1}, so the Replace turns it back into a real
            // placeholder.
            var dataFilename = EscapeBraces(Regex.Replace("Source: " + metaData.ElementAt(index).Value + ".", $@"(^.{{{65}}})|(.{{{61}}})", "$0\r\n{1}"))
                .Replace("\r\n{{1}}", "\r\n{1}");
            sb.Append(dataFilename);

            if (GeneratorContext.GetProcessorData().CertificationMetaData != null)
            {
                // Picks the entries whose first digit run in ShortName equals the one-based
                // container number, e.g. "2" for zContainerNum 1.
                var certificationMetaData = GeneratorContext.GetProcessorData().CertificationMetaData.Where(x => Regex.Match(x.ShortName, @"\d+").Value == (zContainerNum + 1).ToString()).ToList();
                // With several containers and matching entries, the leading word and number are
                // stripped from ShortName to get the label key. Otherwise every entry is listed
                // with its whole ShortName as the key.
                if (GeneratorContext.GetContainers().Count > 1 && certificationMetaData.Any())
                    foreach (var data in certificationMetaData)
                        sb.Append($"\r\n{{0}}{_fieldNames[Regex.Replace(data.ShortName, @"^\w+ \d+ ", string.Empty)]}: {EscapeBraces(data.Value)}");
                else
                    foreach (var data in GeneratorContext.GetProcessorData().CertificationMetaData)
                        sb.Append($"\r\n{{0}}{_fieldNames[data.ShortName]}: {EscapeBraces(data.Value)}");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Doubles the braces of a value written into the format text, so that only the {0} and {1}
        /// placeholders are read as such.
        /// </summary>
        private static string EscapeBraces(string value) => value?.Replace("{", "{{").Replace("}", "}}");
        #endregion
    }
}
