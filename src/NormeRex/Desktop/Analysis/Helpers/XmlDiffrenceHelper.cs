/*
 * Turns the differences between two XML strings into a flat list of change records and a readable
 * report. GetXmlDiff has XmlDiffPatch write a diffgram and loads it beside the original document.
 * It then walks both trees in step: the match attribute on each xd:node, xd:change, xd:remove and
 * xd:add element holds a 1-based child position or an @attribute name, and a cursor is moved over
 * the original document to the node it names. Each change found becomes a DiffOperation whose
 * XPath is built from the original node and is appended to DiffElements, which ToString formats.
 * Records accumulate across calls, and nothing in the class clears the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.XmlDiffPatch;

namespace NormeRex.Desktop.Analysis.Helpers
{
    /// <summary>
    /// GetXmlDiff returns this same instance, so a call can be followed directly by ToString or
    /// DiffElements.
    /// </summary>
    public class XmlDiffrenceHelper
    {
        #region Constants

        /// <summary>
        /// Diffgram element names that GetDiff dispatches on; they are compared with XmlNode.Name,
        /// prefix included.
        /// </summary>
        private const string XD_ADD = "xd:add";
        private const string XD_CHANGE = "xd:change";
        private const string XD_NODE = "xd:node";
        private const string XD_REMOVE = "xd:remove";

        private const string XD_MATCH = "match";
        /// <summary>
        /// Accepts one position such as "3" or an inclusive range such as "2-4"; for a single
        /// position the end group is empty.
        /// </summary>
        private const string RANGEPATTERN = @"^(?'start'[\d]+)(?:-(?'end'[\d]+))?$";

        #endregion

        /// <summary>
        /// Kind of change a DiffOperation records; None is the value of a new record, and ToString
        /// leaves such records out.
        /// </summary>
        public enum Operation
        {
            None,
            AddAtribute,
            AddElementOrValue,
            RemoveAtribute,
            RemoveElement,
            ChangeAttribute,
            ChangeElement
        }

        /// <summary>
        /// One change: XPath points into the original document, OldValue is read from the original
        /// and NewValue from the diffgram; either may stay null when the kind has no such side.
        /// </summary>
        public class DiffOperation
        {
            public DiffOperation()
            {
            }

            public Operation Type { get; set; }

            public string XPath { get; set; }

            public string NewValue { get; set; }

            public string OldValue { get; set; }
        }

        /// <summary>
        /// Records are appended in the order the diffgram is walked.
        /// </summary>
        private List<DiffOperation> _diffElements = new List<DiffOperation>();

        public XmlDiffrenceHelper()
        {
        }

        public List<DiffOperation> DiffElements
        {
            get { return _diffElements; }
            set { _diffElements = value; }
        }

        public override string ToString()
        {
            var sw = new StringBuilder();
            foreach (DiffOperation diffOperation in DiffElements.Where(c => c.Type != Operation.None && !string.IsNullOrEmpty(c.XPath)).ToList())
            {
                switch (diffOperation.Type)
                {
                    case Operation.ChangeAttribute:
                        sw.AppendLine("Attribute Changed: " + diffOperation.XPath);
                        var attrName =
                            diffOperation.XPath.Substring(diffOperation.XPath.IndexOf("@", StringComparison.Ordinal) + 1);
                        sw.AppendLine("Before: " + attrName + "=\"" + diffOperation.OldValue + "\"");
                        sw.AppendLine("After: " + attrName + "=\"" + diffOperation.NewValue + "\"");
                        sw.AppendLine();
                        break;
                    case Operation.ChangeElement:
                        sw.AppendLine("Element Name Changed: " + diffOperation.XPath);
                        sw.AppendLine("Before: " + diffOperation.OldValue);
                        sw.AppendLine("After: " + diffOperation.NewValue);
                        sw.AppendLine();
                        break;
                    case Operation.RemoveAtribute:
                        sw.AppendLine("Attribute Removed: " + diffOperation.XPath);
                        var removedAttrName =
                            diffOperation.XPath.Substring(diffOperation.XPath.IndexOf("@", StringComparison.Ordinal) + 1);
                        sw.AppendLine("Before: " + removedAttrName + "=\"" + diffOperation.OldValue + "\"");
                        sw.AppendLine();
                        break;
                    case Operation.RemoveElement:
                        sw.AppendLine("Element Removed: " + diffOperation.XPath);
                        sw.AppendLine("Before: " + diffOperation.OldValue);
                        sw.AppendLine();
                        break;
                    case Operation.AddAtribute:
                        sw.AppendLine("Attribute Added: " + diffOperation.XPath);
                        var addedAttrName =
                            diffOperation.XPath.Substring(diffOperation.XPath.IndexOf("@", StringComparison.Ordinal) + 1);
                        sw.AppendLine("After: " + addedAttrName + "=\"" + diffOperation.NewValue + "\"");
                        sw.AppendLine();
                        break;
                    case Operation.AddElementOrValue:
                        sw.AppendLine("Element or Value Added: " + diffOperation.XPath);
                        sw.AppendLine("After: " + diffOperation.NewValue);
                        sw.AppendLine();
                        break;

                }
            }
            return sw.ToString().TrimEnd();
        }

        public XmlDiffrenceHelper GetXmlDiff(string originalXml, string latestXml)
        {
            var xmlDiff = new XmlDiff();
            var diffgram = new StringBuilder();
            using (var sw = new StringReader(originalXml))
            using (var sr = new StringReader(latestXml))
            using (var writer = XmlWriter.Create(diffgram))
            {
                // Original goes first and latest second, so removals refer to original nodes and
                // additions carry the new content.
                XmlReader xr2 = XmlReader.Create(sw);
                XmlReader xr1 = XmlReader.Create(sr);
                bool xmlDiffIdentical = xmlDiff.Compare(xr2, xr1, writer);
            }
            // The original is parsed again into a DOM so diffgram positions can be resolved
            // against its nodes.
            var originalXmlDoc = new XmlDocument();
            using (var textReader = new StringReader(originalXml))
            using (var xmlTextReader = new XmlTextReader(textReader))
            {
                // With namespace processing off, prefixed names are kept as plain names; the null
                // resolver means external resources are not fetched during load.
                xmlTextReader.Namespaces = false;
                xmlTextReader.XmlResolver = null;
                originalXmlDoc.Load(xmlTextReader);
            };

            var changesXmlDoc = new XmlDocument();
            changesXmlDoc.LoadXml(diffgram.ToString());

            return GetXmlDiff(originalXmlDoc, changesXmlDoc);
        }

        /// <summary>
        /// Both cursors start at root elements: the original's document element and the diffgram's
        /// root element.
        /// </summary>
        private XmlDiffrenceHelper GetXmlDiff(XmlDocument dataDocument, XmlDocument diffDocument)
        {
            XmlNode dataNode = FindFirstElementNode(dataDocument);
            XmlNode diffNode = FindFirstElementNode(diffDocument);

            // isFirst keeps the top-level xd:node entries on the original root instead of stepping
            // into one of its children.
            GetDiff(dataDocument, dataNode, diffNode, new DiffOperation(), true);

            return this;
        }

        /// <summary>
        /// Walks the children of one diffgram element while dataNode points at the matching
        /// original node. Handlers that take dataNode by ref move it down to a child and back to
        /// its parent, so it is the same again for the next sibling. Text directly inside the
        /// diffgram element becomes the NewValue of diffCurrent, which is how new text and
        /// attribute values from xd:change and xd:add reach their record. Other node types and
        /// unknown element names are ignored.
        /// </summary>
        public void GetDiff(XmlDocument dataDocument, XmlNode dataNode, XmlNode diffNode, DiffOperation diffCurrent, bool isFirst = false)
        {
            foreach (var child in diffNode.ChildNodes)
            {
                var xmlTextNode = (XmlNode)child;
                switch (xmlTextNode.NodeType)
                {
                    case XmlNodeType.Element:
                        // An xd:node with no children carries no change and is skipped.
                        if (xmlTextNode.Name == XD_NODE && xmlTextNode.HasChildNodes)
                        {
                            // HandleXpNode replaces diffCurrent with a fresh record, so text after
                            // this sibling no longer updates the caller's record.
                            HandleXpNode(dataDocument, ref dataNode, isFirst, xmlTextNode, out diffCurrent);
                        }
                        else if (xmlTextNode.Name == XD_CHANGE)
                        {
                            HandleXpChange(dataDocument, ref dataNode, xmlTextNode);
                        }
                        else if (xmlTextNode.Name == XD_REMOVE)
                        {
                            HandleXpRemove(dataNode, xmlTextNode);
                        }
                        else if (xmlTextNode.Name == XD_ADD)
                        {
                            HandleXpAdd(dataDocument, dataNode, xmlTextNode);
                        }
                        break;
                    case XmlNodeType.Text:
                        diffCurrent.NewValue = xmlTextNode.Value;
                        break;
                }
            }
        }

        /// <summary>
        /// A missing or non-numeric match leaves dataNode untouched. With isFirst the cursor
        /// already sits on the root that the diffgram's top-level xd:node refers to; otherwise
        /// match="3" selects ChildNodes[2]. After the recursion the cursor returns to the parent,
        /// which in the isFirst case is the document node.
        /// </summary>
        private void HandleXpNode(XmlDocument dataDocument, ref XmlNode dataNode, bool isFirst, XmlNode xmlTextNode,
            out DiffOperation diffCurrent)
        {
            diffCurrent = new DiffOperation();
            var indexAttr = xmlTextNode.Attributes?[XD_MATCH]?.Value;
            int index;
            if (string.IsNullOrEmpty(indexAttr) || !int.TryParse(indexAttr, out index))
            {
                return;
            }
            if (!isFirst)
            {
                dataNode = dataNode.ChildNodes[index - 1];
            }
            GetDiff(dataDocument, dataNode, xmlTextNode, diffCurrent);
            dataNode = dataNode.ParentNode;
        }

        private void HandleXpChange(XmlDocument dataDocument, ref XmlNode dataNode, XmlNode xmlTextNode)
        {
            var diffCurrent = new DiffOperation();
            var xPathValue = xmlTextNode.Attributes?[XD_MATCH]?.Value;
            if (string.IsNullOrEmpty(xPathValue))
            {
                return;
            }
            int index;
            if (xPathValue.StartsWith("@"))
            {
                diffCurrent.Type = Operation.ChangeAttribute;
                var attr = xPathValue.Substring(1);
                // If the attribute is missing, GetXPath(null) returns null and ToString drops the
                // record.
                diffCurrent.XPath = GetXPath(dataNode.Attributes?[attr]);

                var selectedNode = dataNode.Attributes?[attr];

                // The old value is read from the attribute on the current original-document element.
                // If there is no such attribute, it becomes empty.
                diffCurrent.OldValue = selectedNode != null ? selectedNode.Value : string.Empty;
                GetDiff(dataDocument, dataNode, xmlTextNode, diffCurrent);
                DiffElements.Add(diffCurrent);
                return;
            }

            if (int.TryParse(xPathValue, out index))
            {
                diffCurrent.Type = Operation.ChangeElement;
                dataNode = dataNode.ChildNodes[index - 1];
                diffCurrent.XPath = GetXPath(dataNode);
                diffCurrent.OldValue = dataNode.NodeType == XmlNodeType.Text ? dataNode.Value : dataNode.Name;
                diffCurrent.NewValue = xmlTextNode.Attributes?["name"]?.Value;
                GetDiff(dataDocument, dataNode, xmlTextNode, diffCurrent);
                // Restores the cursor so later siblings in the caller resolve against the same
                // parent.
                dataNode = dataNode?.ParentNode;
                DiffElements.Add(diffCurrent);
            }
        }

        private void HandleXpRemove(XmlNode dataNode, XmlNode xmlTextNode)
        {
            var xPathValue = xmlTextNode.Attributes?[XD_MATCH]?.Value;
            if (string.IsNullOrEmpty(xPathValue))
            {
                return;
            }
            var matchRegEx = Regex.Match(xPathValue, RANGEPATTERN);
            if (matchRegEx.Success)
            {
                int startIndex;
                if (!int.TryParse(matchRegEx.Groups["start"].Value, out startIndex))
                {
                    return;
                }

                int endIndex;
                if (!int.TryParse(matchRegEx.Groups["end"].Value, out endIndex))
                {
                    endIndex = startIndex;
                }
                for (var i = startIndex; i <= endIndex; i++)
                {
                    CreateDiffRemove(dataNode, i);
                }
            }
            else if (xPathValue.StartsWith("@"))
            {
                DiffElements.Add(new DiffOperation
                {
                    Type = Operation.RemoveAtribute,
                    XPath = GetXPath(dataNode.Attributes?[xPathValue.Substring(1)]),
                    OldValue = dataNode.Attributes?[xPathValue.Substring(1)]?.Value
                });
            }
        }

        /// <summary>
        /// The index is 1-based as in the diffgram; OldValue keeps the removed node's full markup.
        /// </summary>
        private void CreateDiffRemove(XmlNode currentNode, int index)
        {
            DiffElements.Add(new DiffOperation
            {
                Type = Operation.RemoveElement,
                XPath = GetXPath(currentNode.ChildNodes[index - 1]),
                OldValue = currentNode.ChildNodes[index - 1].OuterXml
            });
        }

        /// <summary>
        /// A type attribute on the diffgram element marks an added attribute: its XPath is the
        /// current element's path plus /@ and the diffgram's name attribute, and its value comes
        /// from inner text through GetDiff. Otherwise the addition is recorded at the parent's path
        /// with the element's inner XML as NewValue, which a text child of xd:add then overwrites
        /// with that text's value.
        /// </summary>
        private void HandleXpAdd(XmlDocument dataDocument, XmlNode dataNode, XmlNode xmlTextNode)
        {
            var diffCurrent = new DiffOperation();
            var attrNode = xmlTextNode.Attributes?["type"];
            if (attrNode != null)
            {
                diffCurrent.Type = Operation.AddAtribute;
                attrNode = xmlTextNode.Attributes?["name"];
                diffCurrent.XPath = string.Concat(GetXPath(dataNode), "/@",
                    attrNode.Value);
            }
            else
            {
                diffCurrent.Type = Operation.AddElementOrValue;
                diffCurrent.XPath = GetXPath(dataNode);
                diffCurrent.NewValue = xmlTextNode.InnerXml;
            }

            GetDiff(dataDocument, dataNode, xmlTextNode, diffCurrent);
            DiffElements.Add(diffCurrent);
        }

        /// <summary>
        /// Skips the XML declaration, comments and other non-element children, and returns null for
        /// a document without an element.
        /// </summary>
        private XmlNode FindFirstElementNode(XmlDocument xmlDoc)
        {
            foreach (var item in xmlDoc.ChildNodes)
            {
                var childElement = (XmlNode)item;
                if (childElement.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                return childElement;
            }
            return null;
        }

        private string GetXPath(XmlNode node)
        {
            var builder = new StringBuilder();
            while (node != null)
            {
                switch (node.NodeType)
                {
                    case XmlNodeType.Attribute:
                        builder = builder.Insert(0, "/@" + node.Name);
                        node = ((XmlAttribute)node).OwnerElement;
                        break;
                    case XmlNodeType.Element:
                        XmlElement element = (XmlElement)node;
                        int index = GetElementIndex(element);
                        if (index != -1)
                        {
                            builder = builder.Insert(0, "/" + node.Name + "[" + index + "]");
                        }
                        else
                        {
                            builder = builder.Insert(0, "/" + node.Name);
                        }

                        node = node.ParentNode;
                        break;
                    case XmlNodeType.Document:
                        return builder.ToString();
                    case XmlNodeType.Text:
                        return GetXPath(node.ParentNode);
                    default:
                        return null;
                }

            }
            return null;
        }

        /// <summary>
        /// Returns the 1-based position among same-name element siblings, or -1 when the element is
        /// the root or has no same-name sibling, so that no predicate is written. With siblings a,
        /// b, a, the second a gets 2 and b gets -1.
        /// </summary>
        private int GetElementIndex(XmlElement elem)
        {
            XmlNode parentNode = elem.ParentNode;
            if (parentNode is XmlDocument)
            {
                return -1; //this is the root! no siblings!
            }

            XmlElement parent = (XmlElement)parentNode;
            int index = 0;
            int siblingCount = 0;
            foreach (XmlNode child in parent.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element)
                {
                    if (child.Name == elem.Name)
                        siblingCount++;
                }
            }
            if (siblingCount == 1)
            {
                return -1;
            }
            index = 1; // XPath indices start at 1. won't work with 0!
            foreach (XmlNode child in parent.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element)
                {
                    if (child.Name == elem.Name)
                    {
                        if (child == elem)
                            return index;
                        index++;
                    }
                }
            }

            return -1;
        }
    }
}
