/*
 * Turns two XML strings into a list of readable differences by walking the XmlDiffPatch diffgram
 * alongside the original document. GetXmlDiff has XmlDiff compare the texts, loads the original
 * and the diffgram, and starts the recursive GetDiff at both root elements. GetDiff dispatches
 * each diffgram child by name. Navigation entries move a shared data-node cursor down by one-based
 * child index and back up again. Change, remove and add entries record DiffOperation objects with
 * XPaths built against the original document. ToString then formats the accumulated list, skipping
 * entries that got no XPath.
 */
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
    /// Collects results in DiffElements across calls and never clears them, so running GetXmlDiff
    /// twice on one instance appends the second comparison to the first.
    /// </summary>
    public class XmlDifferenceHelper
    {
        /// <summary>
        /// These are compared against XmlNode.Name, which carries the prefix, so the diffgram must
        /// use the "xd" prefix for any of them to match.
        /// </summary>
        private const string CDATA_ELEMENT = "xd:add";
        private const string CHANGE_ELEMENT = "xd:change";
        private const string NODE_ELEMENT = "xd:node";
        private const string REPLACE_ELEMENT = "xd:remove";
        private const string MATCH_ATTRIBUTE = "match";
        /// <summary>
        /// Accepts a single one-based index such as "3" or an inclusive range such as "2-4"; the
        /// optional "end" group is empty for a single index.
        /// </summary>
        private const string MOVE_REGEX = @"^(?'start'[\d]+)(?:-(?'end'[\d]+))?$";

        private List<DiffOperation> _diffElements = new List<DiffOperation>();

        public List<DiffOperation> DiffElements
        {
            get => _diffElements;
            set => _diffElements = value;
        }

        /// <summary>
        /// None is the default value of a freshly created DiffOperation; entries still None are
        /// ignored by ToString.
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

        public class DiffOperation
        {
            public Operation Type { get; set; }
            public string XPath { get; set; }
            public string NewValue { get; set; }
            public string OldValue { get; set; }
        }

        #region Constructor(s)

        public XmlDifferenceHelper() { }
        #endregion

        #region Public Methods

        //Overriden ToString() Method that coverts Difference list to a human readable format.
        public override string ToString()
        {
            // An empty list, or one where every entry lacks a type or XPath, yields an empty
            // string.
            StringBuilder output = new StringBuilder();
            //Filter to show only differences that has XPath that can a be used to locate XmlNodes.
            foreach (var operation in DiffElements.Where(b => b.Type != Operation.None && !string.IsNullOrEmpty(b.XPath)).ToList())
            {
                switch (operation.Type)
                {
                    case Operation.ChangeAttribute:
                        output.AppendLine("Attribute Changed: " + operation.XPath);
                        // The attribute name is everything after the first "@", so
                        // "/root/item[2]/@id" gives "id".
                        var attName = operation.XPath.Substring(operation.XPath.IndexOf("@") + 1);
                        output.AppendLine("Before: " + attName + "=\"" + operation.OldValue + "\"");
                        output.AppendLine("After: " + attName + "=\"" + operation.NewValue + "\"");
                        output.AppendLine();
                        break;
                    case Operation.ChangeElement:
                        output.AppendLine("Element Name Changed: " + operation.XPath);
                        output.AppendLine("Before: " + operation.OldValue);
                        output.AppendLine("After: " + operation.NewValue);
                        output.AppendLine();
                        break;
                    case Operation.RemoveAtribute:
                        output.AppendLine("Attribute Removed: " + operation.XPath);
                        var attName2 = operation.XPath.Substring(operation.XPath.IndexOf("@") + 1);
                        output.AppendLine("Before: " + attName2 + "=\"" + operation.OldValue + "\"");
                        output.AppendLine();
                        break;
                    case Operation.RemoveElement:
                        output.AppendLine("Element Removed: " + operation.XPath);
                        output.AppendLine("Before: " + operation.OldValue);
                        output.AppendLine();
                        break;
                    case Operation.AddAtribute:
                        output.AppendLine("Attribute Added: " + operation.XPath);
                        var attName3 = operation.XPath.Substring(operation.XPath.IndexOf("@") + 1);
                        output.AppendLine("After: " + attName3 + "=\"" + operation.NewValue + "\"");
                        output.AppendLine();
                        break;
                    case Operation.AddElementOrValue:
                        output.AppendLine("Element or Value Added: " + operation.XPath);
                        output.AppendLine("After: " + operation.NewValue);
                        output.AppendLine();
                        break;
                }

            }

            // Each block ends with a blank line; TrimEnd drops the final one so the output has no
            // trailing whitespace.
            return output.ToString().TrimEnd();
        }
        #endregion

        #region Diffgram Processing

        public XmlDifferenceHelper GetXmlDiff(string originalXml, string latestXml)
        {
            // Compare writes the diffgram into diffBuilder, and the using block closes the writer
            // before the text is read back at the diffgram load below.
            var diff = new XmlDiff();
            var diffBuilder = new StringBuilder();
            using (var dataXmlStringReader = new StringReader(originalXml))
            using (var diffXmlStringReader = new StringReader(latestXml))
            using (var diffGramWriter = XmlWriter.Create(diffBuilder))
            {
                var dataXmlReader = XmlReader.Create(dataXmlStringReader);
                var latestXmlReader = XmlReader.Create(diffXmlStringReader);
                diff.Compare(dataXmlReader, latestXmlReader, diffGramWriter);
            }

            var origXmlDoc = new XmlDocument();
            using (var xmlReader = new StringReader(originalXml))
            using (var xmlTextReader = new XmlTextReader(xmlReader) { Namespaces = false, XmlResolver = null })
            {
                origXmlDoc.Load(xmlTextReader);
            }

            var diffXmlDoc = new XmlDocument();
            diffXmlDoc.LoadXml(diffBuilder.ToString());
            return GetXmlDiff(origXmlDoc, diffXmlDoc);
        }

        private XmlDifferenceHelper GetXmlDiff(XmlDocument dataDocument, XmlDocument diffDocument)
        {
            // Both walks start at the root element, not at the document, so prolog nodes such as
            // the XML declaration are not counted as children.
            var dataNode = GetFirstChild(dataDocument);
            var diffNode = GetFirstChild(diffDocument);
            // isFirst tells the first navigation step that dataNode is already the data root, so
            // its match index must not be applied a second time.
            GetDiff(dataDocument, dataNode, diffNode, new DiffOperation(), true);
            return this;
        }

        /// <summary>
        /// Recursive Method for Diffgram Processing.
        ///
        /// Processes Diffgram output, generates and adds Diff objects to DiffElements collection.
        /// </summary>
        /// <param name="dataDocument">XmlDocument containg data.</param>
        /// <param name="dataNode">Current data node for while processing</param>
        /// <param name="diffNode">Diffgram node for compare to dataNode</param>
        /// <param name="diffCurrent">Current Diff object</param>
        /// <param name="isFirst">Is this the first time this method is being called</param>
        public void GetDiff(XmlDocument dataDocument, XmlNode dataNode, XmlNode diffNode, DiffOperation diffCurrent, bool isFirst = false)
        {
            // Handles the children of a diffgram node in document order, so the one-based indexes
            // in their match attributes are read against the current dataNode. Text children write
            // into the DiffOperation passed in, which is how change and add entries receive their
            // new values.
            foreach (XmlNode diffChildNode in diffNode.ChildNodes)
            {
                var childNode = diffChildNode;
                switch (childNode.NodeType)
                {
                    case (XmlNodeType.Element):
                        // Processing for Node navigation.
                        if (childNode.Name.Equals(NODE_ELEMENT))
                        {
                            //Process only if node contains children.
                            if (childNode.HasChildNodes)
                            {
                                //Change dataNode to the child element at specified index.
                                ChangeElementOrProcessAttribute(dataDocument, ref dataNode, isFirst, childNode, out diffCurrent);
                            }
                        }

                        // Processing for ChangeNode Operation.
                        else if (childNode.Name.Equals(CHANGE_ELEMENT))
                        {
                            ProcessChangeElement(dataDocument, ref dataNode, childNode);
                        }

                        // Processing for RemoveElement Operation.
                        else if (childNode.Name.Equals(REPLACE_ELEMENT))
                        {
                            // Removal entries need no recursion because their data comes straight
                            // from the original node.
                            ProcessRemoveElementOrAttribute(dataNode, childNode);
                        }

                        // Processing for AddElementOrValue and AddAttribute Operation.
                        else if (childNode.Name.Equals(CDATA_ELEMENT))
                        {
                            ProcessAddElementOrAttribute(dataDocument, dataNode, childNode);
                        }
                        break;

                    // When this level was reached from a change or add entry, the text is that
                    // entry's new value. It replaces any NewValue set before the recursion.
                    case (XmlNodeType.Text):
                        diffCurrent.NewValue = childNode.Value;
                        break;
                }
            }
        }

        private void ChangeElementOrProcessAttribute(XmlDocument dataDocument, ref XmlNode dataNode, bool isFirst, XmlNode childNode,
            out DiffOperation diffCurrent)
        {
            // A fresh, unrecorded operation is handed down, so text met inside plain navigation
            // does not overwrite a recorded entry.
            diffCurrent = new DiffOperation();
            var match = childNode.Attributes?[MATCH_ATTRIBUTE]?.Value;
            // A missing or non-numeric match leaves the cursor where it is and skips the whole
            // subtree.
            if (string.IsNullOrEmpty(match) || !int.TryParse(match, out var index)) return;
            if (!isFirst)
            {
                // match is one-based over all child nodes, including text, so match="2" selects
                // ChildNodes[1].
                dataNode = dataNode.ChildNodes[index - 1];
            }

            GetDiff(dataDocument, dataNode, childNode, diffCurrent: diffCurrent);
            // Moves the shared cursor back up after the subtree so that sibling entries at this
            // level resolve against the same parent. Because dataNode is passed by ref, the caller
            // sees the restored node.
            dataNode = dataNode.ParentNode;
        }

        /// <summary>
        /// Processing for Change Element Operation. (Rename)
        /// </summary>
        /// <param name="dataDocument">Data Document</param>
        /// <param name="dataNode">Current Data Node</param>
        /// <param name="childNode">Child Node</param>
        private void ProcessChangeElement(XmlDocument dataDocument, ref XmlNode dataNode, XmlNode childNode)
        {
            var change = new DiffOperation();
            var match = childNode.Attributes?[MATCH_ATTRIBUTE]?.Value;
            if (string.IsNullOrEmpty(match))
            {
                return;
            }

            // An "@name" match means an attribute value change. The new value comes from the text
            // inside the xd:change, picked up by the recursive call below.
            if (match.StartsWith("@"))
            {
                change.Type = Operation.ChangeAttribute;
                // If the attribute is not found, GetXPath receives null and returns null, and
                // ToString will skip this entry.
                change.XPath = GetXPath(dataNode.Attributes?[match.Substring(1)]);
                // Reads the old value straight from the matched attribute; if the attribute is not
                // found, OldValue stays null.
                change.OldValue = dataNode.Attributes?[match.Substring(1)]?.Value;
                GetDiff(dataDocument, dataNode, childNode, change, false);
                DiffElements.Add(change);
            }
            else if (int.TryParse(match, out var index))
            {
                change.Type = Operation.ChangeElement;
                // A numeric match is a one-based child index; the cursor moves onto that child so
                // the recursion and the XPath refer to it.
                dataNode = dataNode.ChildNodes[index - 1];
                change.XPath = GetXPath(dataNode);
                // For a text node the old value is its text; for an element it is its name.
                change.OldValue = dataNode.NodeType == XmlNodeType.Text ? dataNode.Value : dataNode.Name;
                // The "name" attribute carries a renamed element's new name. For a text change,
                // the recursion's text case then replaces it with the new text.
                change.NewValue = childNode.Attributes?["name"]?.Value;
                GetDiff(dataDocument, dataNode, childNode, change, false);
                // Restores the cursor to the parent so later siblings in the same diffgram level
                // use the right base for their indexes.
                dataNode = dataNode?.ParentNode;
                DiffElements.Add(change);
            }
        }

        private void ProcessRemoveElementOrAttribute(XmlNode dataNode, XmlNode childNode)
        {
            var match = childNode.Attributes?[MATCH_ATTRIBUTE]?.Value;
            if (string.IsNullOrEmpty(match))
            {
                return;
            }

            // The pattern is tried before the "@" check; a match such as "1|3" fits neither branch
            // and is ignored.
            var matchRegex = Regex.Match(match, MOVE_REGEX);
            if (matchRegex.Success)
            {
                if (int.TryParse(matchRegex.Groups["start"].Value, out var matchStart))
                {
                    // For a single index the "end" group is empty, TryParse fails, and the range
                    // collapses to that one index.
                    if (!int.TryParse(matchRegex.Groups["end"].Value, out var matchEnd))
                    {
                        matchEnd = matchStart;
                    }

                    // The range is inclusive, so "2-4" records children 2, 3 and 4 as three
                    // separate entries.
                    for (var i = matchStart; i <= matchEnd; i++)
                    {
                        RemoveElement(dataNode, i);
                    }
                }
            }
            else if (match.StartsWith("@"))
            {
                // The old value is read from the attribute in the original document; if no such
                // attribute exists, both XPath and OldValue stay null.
                DiffElements.Add(new DiffOperation()
                {
                    Type = Operation.RemoveAtribute,
                    XPath = GetXPath(dataNode.Attributes?[match.Substring(1)]),
                    OldValue = dataNode.Attributes?[match.Substring(1)]?.Value
                });
            }
        }

        /// <summary>
        /// Processing for Remove Element Operation.
        /// </summary>
        /// <param name="dataNode">Current Data Node</param>
        /// <param name="elementToMove">One-based index of the removed child</param>
        private void RemoveElement(XmlNode dataNode, int elementToMove)
        {
            // The index is one-based over all child nodes, so removal 1 reads ChildNodes[0].
            DiffElements.Add(new DiffOperation()
            {
                Type = Operation.RemoveElement,
                XPath = GetXPath(dataNode.ChildNodes[elementToMove - 1]),
                OldValue = dataNode.ChildNodes[elementToMove - 1].OuterXml
            });
        }

        /// <summary>
        /// Processing for Add Element and AddAttribute Operations.
        /// </summary>
        /// <param name="dataDocument">Data Document</param>
        /// <param name="dataNode">Current Data Node</param>
        /// <param name="childNode">Child Node</param>
        private void ProcessAddElementOrAttribute(XmlDocument dataDocument, XmlNode dataNode, XmlNode childNode)
        {
            var addElement = new DiffOperation();
            var type = childNode.Attributes?["type"];
            // Any type attribute on the xd:add marks it as an attribute addition. The name
            // attribute then supplies the attribute name, and its value arrives through the
            // recursion's text case.
            if (type != null)
            {
                addElement.Type = Operation.AddAtribute;
                var name = childNode.Attributes?["name"];
                // Built from the parent element's path, so adding "id" under /root/item[2] gives
                // "/root/item[2]/@id".
                addElement.XPath = $"{GetXPath(dataNode)}/@{name.Value}";
            }
            else
            {
                addElement.Type = Operation.AddElementOrValue;
                addElement.XPath = GetXPath(dataNode);
                // InnerXml holds the added markup. If the xd:add contains a bare text node, the
                // recursion replaces this with that text's value.
                addElement.NewValue = childNode.InnerXml;
            }

            // Recursing with this operation lets text children set NewValue. Added elements inside
            // the xd:add are not diffgram names and are ignored.
            GetDiff(dataDocument, dataNode, childNode, addElement, false);
            DiffElements.Add(addElement);
        }

        /// <summary>
        /// Gets first (non-prefixed) node from XmlDocument
        /// </summary>
        /// <param name="document">XmlDocument</param>
        /// <returns>XmlNode</returns>
        private XmlNode GetFirstChild(XmlDocument document)
        {
            // Returns the first element child of the document, or null when there is none.
            foreach (XmlNode node in document.ChildNodes)
            {
                //Skip prefix nodes like <?xml ... ?>
                if (node.NodeType != XmlNodeType.Element) continue;
                if (node.NodeType == XmlNodeType.Element) return node;
            }
            return null;
        }

        /// <summary>
        /// Creates XPath expression that can be used to locate the given node
        /// </summary>
        /// <param name="node">Start node</param>
        /// <returns>XPath expression</returns>
        private string GetXPath(XmlNode node)
        {
            // Walks from the node up to the document, inserting each step at the front, so the
            // path reads from the root down.
            var xPath = new StringBuilder();
            while (node != null)
            {
                switch (node.NodeType)
                {
                    case XmlNodeType.Attribute:
                        // An attribute has no ParentNode, so the walk continues from its owner
                        // element.
                        xPath.Insert(0, "/@" + node.Name);
                        node = ((XmlAttribute)node).OwnerElement;
                        break;

                    case XmlNodeType.Element:
                        // Elements with same-named siblings get a one-based position; unique ones
                        // get none. For example, the second of two item elements under root
                        // becomes "/root/item[2]".
                        var elementIndex = GetElementIndex((XmlElement)node);
                        if (elementIndex != -1)
                        {
                            xPath.Insert(0, "/" + node.Name + "[" + elementIndex + "]");
                        }
                        else
                        {
                            xPath.Insert(0, "/" + node.Name);
                        }
                        node = node.ParentNode;
                        break;

                    case XmlNodeType.Text:
                        // A text node is located by its parent element's path.
                        return GetXPath(node.ParentNode);

                    case XmlNodeType.Document:
                        return xPath.ToString();

                    // Other node kinds, such as comments, give no path. A chain that ends without
                    // reaching a document also falls out of the loop and returns null.
                    default:
                        return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Determines the index of element
        /// </summary>
        /// <param name="element">Target element</param>
        /// <returns>Index of node</returns>
        private int GetElementIndex(XmlElement element)
        {
            XmlNode parentNode = element.ParentNode;
            // The root element has no siblings to tell apart, so it never takes an index.
            if (parentNode.NodeType == XmlNodeType.Document)
            {
                return -1;
            }
            XmlElement parent = (XmlElement)parentNode;
            int sameNameCount = 0;
            foreach (XmlNode currentNode in parent.ChildNodes)
            {
                if (currentNode.NodeType != XmlNodeType.Element) continue;
                if (currentNode.Name == element.Name) sameNameCount++;
            }

            // Only one element of this name under the parent, so the index is omitted.
            if (sameNameCount == 1) return -1;

            // Counts only element siblings with the same name, one-based, to match XPath position
            // numbering.
            int index = 1;
            foreach (XmlNode currentNode in parent.ChildNodes)
            {
                if (currentNode.NodeType != XmlNodeType.Element) continue;
                if (currentNode.Name != element.Name) continue;
                if (currentNode == element) return index;
                ++index;
            }

            return -1;
        }

        #endregion
    }
}
