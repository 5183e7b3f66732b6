/*
 * Reads an assay protocol's XML to pull out the Overview section text, the display name and the
 * desktop video attribute. It also splits edited plain text into lines. Each protocol method
 * checks the protocol, its XML and its root element first, and returns an empty string or an empty
 * array when any of them is missing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using NormeRex.Common.Desktop.HelpTip;
using NormeRex.Data.Xml;
using NormeRex.Data;
using NormeRex.PlugIns.Desktop;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;
using SpreadsheetGear.Windows.Controls;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Packages;

using System.Windows.Media.Animation;

namespace NormeRex.Common.Desktop.ApplicationHelpers
{
    public static class OverviewSectionParser
    {
        public static string[] ExtractText(string editText)
        {
            string S = editText;
            // RemoveEmptyEntries drops blank lines, so "a" + NewLine + NewLine + "b" yields just {
            // "a", "b" }; only the exact Environment.NewLine sequence splits.
            return S.Split(new string[]{Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);
        }

        public static string[] ExtractText(IAssayPackageProtocol protocol)
        {
            if (protocol != null && protocol.AssayXml != null && protocol.AssayXml.DocumentElement != null){
                // The XPath is absolute, so the root element must be named assay; each p element
                // under the section whose id is Overview becomes one entry.
                var paragraphs = protocol.AssayXml.DocumentElement.SelectNodes("/assay/sections/section[@id='Overview']/p");
                if (paragraphs != null && paragraphs.Count>0)
                    return paragraphs.OfType<XmlElement>().Select(x => x.InnerXml.Replace(Environment.NewLine, " ").Replace("\n"," ")).ToArray();
            }
            return new string[0];
        }

        public static string ExtractFormattedText(IAssayPackageProtocol protocol)
        {
            if (protocol != null && protocol.AssayXml != null && protocol.AssayXml.DocumentElement != null) {

                var paragraphs = protocol.AssayXml.DocumentElement.SelectNodes("/assay/sections/section[@id='Overview']/p");
                if (paragraphs != null && paragraphs.Count>0) {
                    // Every paragraph is followed by two newlines, so paragraphs "A" and "B" give
                    // "A", two newlines, "B", two newlines before trimming.
                    string overviewComment = paragraphs.OfType<XmlElement>().Select(x => x.InnerXml).Aggregate("", (s1, s2) => s1 + s2 + Environment.NewLine + Environment.NewLine);
                    overviewComment = overviewComment.Trim('\n');
                    // The joined markup is passed through OverviewSectionFormatter.Decode before
                    // being returned.
                    return OverviewSectionFormatter.Decode(overviewComment);
                }
            }
            return String.Empty;
        }

        public static string ExtractName(IAssayPackageProtocol protocol)
        {
            if (protocol != null && protocol.AssayXml != null && protocol.AssayXml.DocumentElement != null){
                // The displayName is read from the root element; an absent or empty attribute
                // gives an empty string.
                var name = protocol.AssayXml.DocumentElement.Attributes["displayName"];
                if (name!=null && !String.IsNullOrEmpty(name.Value))
                    return name.Value;
            }
            return String.Empty;
        }
        public static string ExtractVideoDesktop(IAssayPackageProtocol protocol)
        {
            if (protocol != null && protocol.AssayXml != null && protocol.AssayXml.DocumentElement != null) {
                var name = protocol.AssayXml.DocumentElement.Attributes["videoDesktop"];
                // A missing attribute is mapped to an empty string first, so both the missing and
                // the empty case fall through to return String.Empty.
                if (!String.IsNullOrEmpty(name != null ? name.Value : String.Empty))
                    return name.Value;
            }
            return String.Empty;
        }
    }
}
