/*
 * Gathers result file paths from the settings' explicit file list plus a folder search, and
 * converts each observation expression between current and invariant forms. The two conversions
 * change the settings object in place and return the same instance, so calls can be chained.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Xml;

// ReSharper disable CheckNamespace
namespace NormeRex.Desktop.QualityControl.Model.Helpers
// ReSharper restore CheckNamespace
{
    public static class QCSettingsExtensions
    {
        public static List<string> GetResultsFileList(this NormeRex.Data.Xml.QualityControl settings)
        {
            var resultList = new List<string>();

            if (settings.Files.File != null)
            {
                // Explicit paths are added as given: they are not filtered by extension or checked
                // for duplicates against the folder results.
                resultList.AddRange(settings.Files.File.Select(e => e.Path));
            }

            // A missing folder skips the search instead of throwing.
            if (System.IO.Directory.Exists(settings.Files.Folder))
            {
                resultList.AddRange(System.IO.Directory.GetFiles(settings.Files.Folder,
                    settings.Files.Search,
                    settings.Files.IncludeSubFolders ?
                        System.IO.SearchOption.AllDirectories : 
                        System.IO.SearchOption.TopDirectoryOnly).Where(e => ".assay-results".Equals(System.IO.Path.GetExtension(e))));
            }

            return resultList;
        }

        public static NormeRex.Data.Xml.QualityControl FromCurrentToInvariant(this NormeRex.Data.Xml.QualityControl settings)
        {
            foreach (var o in settings.Observations)
            {
                // An expression is skipped only when its XPath flag is both specified and true; an
                // unspecified flag means it is translated.
                if (o.IsExpressionXPathSpecified && o.IsExpressionXPath) continue;

                o.Expression = ExpressionHelper.TranslateFromCurrentToInvariant(o.Expression);
            }

            return settings;
        }

        public static NormeRex.Data.Xml.QualityControl FromInvariantToCurrent(this NormeRex.Data.Xml.QualityControl settings)
        {
            foreach (var o in settings.Observations)
            {
                // Same skip rule as the reverse conversion, so the two conversions act on the same
                // observations.
                if (o.IsExpressionXPathSpecified && o.IsExpressionXPath) continue;

                o.Expression = ExpressionHelper.TranslateFromInvariantToCurrent(o.Expression);
            }

            return settings;
        }
    }
}
