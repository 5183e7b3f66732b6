/*
 * Expands placeholder tokens in property-editor paths into the configured folder paths from
 * AdminData. File paths and folder paths go through the same replacement. A null path is rejected
 * with ArgumentNullException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Common.Desktop.Configuration;
using NormeRex.Desktop.PropertyEditor.Interfaces;

namespace NormeRex.Desktop.Analysis.Models
{
    public class PropertyEditorPathMacroReplacement : IMacroReplacement
    {
        public PropertyEditorPathMacroReplacement()
        {
        }

        public string ReplaceForFilePath(string filePath)
        {
            return ReplaceStandardMacros(filePath);
        }

        public string ReplaceForFolderPath(string folderPath)
        {
            return ReplaceStandardMacros(folderPath);
        }

        private string ReplaceStandardMacros(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            // Each token is replaced in the order listed, one after another, using an ordinal
            // case-sensitive match. A token written in different letter case is therefore left in
            // place.
            return this.GetStandardMacros().Aggregate(path, (c, p) => c.Replace(p.Key, p.Value));
        }

        /// <summary>
        /// As an iterator, this method reads the AdminData values again each time it is enumerated,
        /// so a replacement always uses the current folder settings.
        /// </summary>
        private IEnumerable<KeyValuePair<string, string>> GetStandardMacros()
        {
            yield return new KeyValuePair<string, string>("%MyProtocols%", AdminData.ProtocolsFolderPath);
            yield return new KeyValuePair<string, string>("%MyResults%", AdminData.ResultsFolderPath);
            yield return new KeyValuePair<string, string>("%MyLayouts%", AdminData.LayoutsFolderPath);
            yield return new KeyValuePair<string, string>("%MyReports%", AdminData.ReportsFolderPath);
            yield return new KeyValuePair<string, string>("%MyMeasurements%", AdminData.MeasurementsFolderPath);
            yield return new KeyValuePair<string, string>("%MyDataRoot%", AdminData.DataRootFilePath);
        }
    }
}
