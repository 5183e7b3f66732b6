// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Aspose.Words.Math;

namespace Aspose.Words.Internal
{
    /// <summary>Reads what InsertHtml inserts: an equation from MathML, or the text of other markup.</summary>
    internal static class HtmlText
    {
        private static readonly Regex MathElement = new Regex(@"<(?:\w+:)?math\b.*?(?:</(?:\w+:)?math\s*>|/>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        private static readonly Regex Token = new Regex(@"<!--.*?-->|<(/?)(\w+)[^>]*?(/?)>|[^<]+", RegexOptions.Singleline);

        /// <summary>An equation node when the markup holds a math element, else null.</summary>
        internal static OfficeMath ReadMath(DocumentBase doc, string html)
        {
            var match = MathElement.Match(html);
            if (!match.Success)
                return null;
            XElement math;
            try
            {
                math = XElement.Parse(match.Value);
            }
            catch (System.Xml.XmlException)
            {
                return new OfficeMath(doc, match.Value, Regex.Replace(match.Value, "<[^>]*>", string.Empty).Trim());
            }

            return new OfficeMath(doc, match.Value, Linear(math).Trim());
        }

        /// <summary>The text of the markup: pieces of text, "\r" for a paragraph end and "\v" for a line break.</summary>
        internal static IEnumerable<string> ReadText(string html)
        {
            var pieces = new List<string>();
            var skip = 0;
            foreach (Match token in Token.Matches(html))
            {
                if (token.Value.StartsWith("<!--"))
                    continue;
                if (token.Groups[2].Success)
                {
                    var name = token.Groups[2].Value.ToLowerInvariant();
                    var closing = token.Groups[1].Value == "/";
                    if (name == "script" || name == "style" || name == "head")
                        skip += closing ? -1 : token.Groups[3].Value == "/" ? 0 : 1;
                    else if (name == "br")
                        pieces.Add(ControlChar.LineBreak);
                    else if (closing && IsBlock(name))
                        pieces.Add("\r");
                    continue;
                }

                if (skip > 0)
                    continue;
                var text = Regex.Replace(WebUtility.HtmlDecode(token.Value), @"\s+", " ");
                if (text.Trim().Length > 0)
                    pieces.Add(text);
            }

            while (pieces.Count > 0 && pieces[pieces.Count - 1] == "\r")
                pieces.RemoveAt(pieces.Count - 1);
            return pieces;
        }

        private static bool IsBlock(string name)
        {
            return name == "p" || name == "div" || name == "li" || name == "tr" || name == "table"
                || (name.Length == 2 && name[0] == 'h' && char.IsDigit(name[1]));
        }

        /// <summary>The linear form of MathML: fractions as (a)/(b), powers as a^b, indices as a_b, roots as √(a).</summary>
        private static string Linear(XElement element)
        {
            var children = element.Elements().ToList();
            switch (element.Name.LocalName)
            {
                case "mi":
                case "mn":
                case "mo":
                case "mtext":
                case "ms":
                    return element.Value.Trim();
                case "mspace":
                    return " ";
                case "mfrac":
                    return children.Count == 2 ? "(" + Linear(children[0]) + ")/(" + Linear(children[1]) + ")" : Join(children);
                case "msup":
                    return children.Count == 2 ? Linear(children[0]) + "^" + Group(children[1]) : Join(children);
                case "msub":
                    return children.Count == 2 ? Linear(children[0]) + "_" + Group(children[1]) : Join(children);
                case "msubsup":
                    return children.Count == 3 ? Linear(children[0]) + "_" + Group(children[1]) + "^" + Group(children[2]) : Join(children);
                case "msqrt":
                    return "\u221A(" + Join(children) + ")";
                case "mroot":
                    return children.Count == 2 ? "\u221A[" + Linear(children[1]) + "](" + Linear(children[0]) + ")" : Join(children);
                case "mfenced":
                    var open = (string)element.Attribute("open") ?? "(";
                    var close = (string)element.Attribute("close") ?? ")";
                    var separator = (string)element.Attribute("separators") ?? ",";
                    return open + string.Join(separator, children.Select(Linear)) + close;
                default:
                    return children.Count == 0 ? element.Value.Trim() : Join(children);
            }
        }

        private static string Join(IEnumerable<XElement> elements)
        {
            var text = new StringBuilder();
            foreach (var element in elements)
                text.Append(Linear(element));
            return text.ToString();
        }

        private static string Group(XElement element)
        {
            var text = Linear(element);
            return text.Length > 1 ? "(" + text + ")" : text;
        }
    }
}
