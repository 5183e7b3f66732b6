/*
 * Expands tokens such as %MyResults% in file and folder paths into folder locations taken from the
 * assay data. Both public methods go through one private routine, which passes the path through
 * each token/value pair in turn.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;

using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Interfaces;

namespace ImportWizard
{
    internal class MacroReplacement : IMacroReplacement
    {
        readonly IAssayData _assayData;

        public MacroReplacement(IAssayData assayData)
        {
            _assayData = assayData ?? throw new ArgumentNullException(nameof(assayData));
        }

        IAssayData AssayData => _assayData;

        public string ReplaceForFilePath(string filePath)
        {
            return ApplyMacroReplacements(filePath);
        }

        public string ReplaceForFolderPath(string folderPath)
        {
            return ApplyMacroReplacements(folderPath);
        }

        /// <summary>
        /// Each replacement runs on the result of the previous one, in the order they are yielded.
        /// string.Replace is ordinal and case-sensitive, so %myresults% stays as written. For
        /// example, "%MyResults%\run1.csv" with ResultsFolderPath "C:\Data\Results" becomes
        /// "C:\Data\Results\run1.csv".
        /// </summary>
        string ApplyMacroReplacements(string path)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));

            return GetMacroReplacements().Aggregate(path, (p, r) => p.Replace(r.Key, r.Value));
        }

        /// <summary>
        /// The folder paths are read from the assay data each time this sequence is enumerated, so
        /// a changed path is used on the next call. A null value removes its token from the path.
        /// </summary>
        IEnumerable<KeyValuePair<string, string>> GetMacroReplacements()
        {
            yield return new KeyValuePair<string, string>("%MyProtocols%", AssayData.ProtocolsFolderPath);
            yield return new KeyValuePair<string, string>("%MyResults%", AssayData.ResultsFolderPath);
            yield return new KeyValuePair<string, string>("%MyLayouts%", AssayData.LayoutsFolderPath);
            yield return new KeyValuePair<string, string>("%MyReports%", AssayData.ReportsFolderPath);
            yield return new KeyValuePair<string, string>("%MyMeasurements%", AssayData.MeasurementsFolderPath);
            yield return new KeyValuePair<string, string>("%MyDataRoot%", AssayData.DataRootFilePath);
        }
    }
}
