/*
 * Looks up a node by XPath and, when the full path matches nothing, creates what is missing.
 * GetNodeByXPath drops steps from the end until some prefix matches, then builds the rest forward
 * from that node: new elements carrying attributes from [@k='v'] conditions, an existing node for
 * [n] steps, or an attribute for an @name step.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;

namespace NormeRex.Common
{
    public class XmlNodeHelper
    {
        private const char Separator = '/';
        private const string AttributePattern = @"^@(?<a>[\w]+)$";
        private const string NodePattern = @"^(?<node>((?<prefix>[\w]+):)?(?<name>[\w]+))";
        private const string ConditionsPattern = @"\[(?<i>[\d]+)|(?<c>@(?<key>\w+)\s?=\s?\'(?<val>[\w\s]*)'\s?AND\s?)*(?<c>@(?<key>\w+)\s?=\s?\'(?<val>[\w\s]*)')\]$";

        private readonly XmlDocument _document;
        private readonly XmlNamespaceManager _mngr;

        public XmlNodeHelper(XmlDocument document, XmlNamespaceManager namespaceManager = null)
        {
            _document = document;
            _mngr = namespaceManager ?? new XmlNamespaceManager(document.NameTable);
        }

        public XmlNode GetNodeByXPath(string xPath, XmlNode root)
        {
            XmlNode result = root.SelectSingleNode(xPath, _mngr);
            if (result != null)
                return result;

            var nodes = xPath.Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries);
            int i = nodes.Length - 1;
            for (; i > -1; i--)
            {
                // Drops one step per pass from the end, e.g. "a/b/c" becomes "a/b" and then "a",
                // until a node is found or no step is left.
                xPath = xPath.Remove(xPath.Length - nodes[i].Length);
                xPath = xPath.TrimEnd(Separator);
                if (xPath.Length == 0)
                    break;
                result = root.SelectSingleNode(xPath, _mngr);
                if (result != null)
                    break;
            }

            // Rebuilding starts at the first missing step: if "a/b" exists for "a/b/c", only "c"
            // is created under it. When nothing exists, i is 0 and creation starts at root.
            for (var n = i; n < nodes.Length; n++)
            {
                var node = result ?? root;
                Match match = Regex.Match(nodes[n], AttributePattern);
                if (match.Success)
                    return node.Attributes?.Append(_document.CreateAttribute(match.Groups["a"].Value));

                Match mNode = Regex.Match(nodes[n], NodePattern);
                xPath = (xPath.Length == 0 ? string.Empty : xPath + Separator) + mNode.Groups["node"].Value;
                Match mCondition = Regex.Match(nodes[n], ConditionsPattern);

                if (mCondition.Groups["i"].Success)
                {
                    int pos = int.Parse(mCondition.Groups["i"].Value);
                    // The index is 1-based as in XPath, so [2] picks the second node under root
                    // that matches the rebuilt path. A missing node ends the lookup with null.
                    result = root.SelectNodes(xPath, _mngr)?.Item(pos - 1);
                    if (result == null)
                        return null;
                }
                else
                {
                    string prefix = mNode.Groups["prefix"].Value;
                    // Unprefixed names take the document element's namespace, so new elements join
                    // its default namespace.
                    string namespaceUri = string.IsNullOrEmpty(prefix) ? _document.DocumentElement?.NamespaceURI : _mngr.LookupNamespace(prefix);
                    XmlElement xmlElement = _document.CreateElement(prefix, mNode.Groups["name"].Value, namespaceUri);
                    result = node.AppendChild(xmlElement);
                    // Each condition becomes an attribute on the new element, so [@id='x' AND
                    // @type='y'] sets id to x and type to y.
                    if (mCondition.Groups["c"].Success)
                    {
                        for (var k = 0; k < mCondition.Groups["c"].Captures.Count; k++)
                        {
                            var att = _document.CreateAttribute(mCondition.Groups["key"].Captures[k].Value);
                            var xPathCondition = result.Attributes?.Append(att).CreateNavigator();

                            xPathCondition?.SetValue(mCondition.Groups["val"].Captures[k].Value);
                        }
                    }
                }
            }
            return result;
        }

        public static string GetRootNodeName(string xPath)
        {
            return xPath.Trim(Separator).Split(Separator)[0];
        }

        public static string GetNodeName(string fullName, out string prefix, out string conditions)
        {
            Match nodePattern = Regex.Match(fullName, NodePattern);
            prefix = nodePattern.Groups["prefix"]?.Value;
            // The conditions are whatever follows the matched name, so "p:item[1]" gives prefix
            // "p", name "item" and conditions "[1]".
            conditions = fullName.Remove(0, nodePattern.Value.Length);

            return nodePattern.Groups["name"]?.Value;
        }
    }
}
