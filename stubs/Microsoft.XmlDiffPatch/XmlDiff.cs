// Stand-in for Microsoft's XML Diff and Patch library (not served): only XmlDiff.Compare, which our code calls. It compares
// two documents node by node in document order (children matched by position, whitespace not significant) and writes the
// differences as an XDL diffgram (xd:node, xd:change, xd:remove, xd:add), as the library's own diffgrams
// are read by XmlDifferenceHelper.
using System.Collections.Generic;
using System.Xml;

namespace Microsoft.XmlDiffPatch
{
    public class XmlDiff
    {
        public const string NamespaceUri = "http://schemas.microsoft.com/xmltools/2002/xmldiff";
        public const string Prefix = "xd";

        /// <summary>Compares the two documents and writes the diffgram; true when they are identical.</summary>
        public bool Compare(XmlReader sourceReader, XmlReader changedReader, XmlWriter diffgramWriter)
        {
            XmlDocument source = Load(sourceReader);
            XmlDocument changed = Load(changedReader);

            diffgramWriter.WriteStartDocument();
            diffgramWriter.WriteStartElement(Prefix, "xmldiff", NamespaceUri);
            diffgramWriter.WriteAttributeString("version", "1.0");
            diffgramWriter.WriteAttributeString("options", "None");
            diffgramWriter.WriteAttributeString("fragments", "no");

            XmlElement sourceRoot = source.DocumentElement;
            XmlElement changedRoot = changed.DocumentElement;
            bool identical = AreEqual(sourceRoot, changedRoot);
            if (!identical)
            {
                if (sourceRoot.Name == changedRoot.Name)
                {
                    diffgramWriter.WriteStartElement(Prefix, "node", NamespaceUri);
                    diffgramWriter.WriteAttributeString("match", "1");
                    WriteElementDifferences(sourceRoot, changedRoot, diffgramWriter);
                    diffgramWriter.WriteEndElement();
                }
                else
                {
                    WriteRemove("1", diffgramWriter);
                    WriteAdd(changedRoot, diffgramWriter);
                }
            }

            diffgramWriter.WriteEndElement();
            diffgramWriter.WriteEndDocument();
            diffgramWriter.Flush();
            return identical;
        }

        private static XmlDocument Load(XmlReader reader)
        {
            var document = new XmlDocument { PreserveWhitespace = false };
            document.Load(reader);
            return document;
        }

        private static bool AreEqual(XmlNode source, XmlNode changed)
        {
            return source.OuterXml == changed.OuterXml;
        }

        private static void WriteElementDifferences(XmlElement source, XmlElement changed, XmlWriter writer)
        {
            foreach (XmlAttribute attribute in source.Attributes)
            {
                XmlAttribute changedAttribute = changed.Attributes[attribute.Name];
                if (changedAttribute == null)
                {
                    WriteRemove("@" + attribute.Name, writer);
                }
                else if (changedAttribute.Value != attribute.Value)
                {
                    writer.WriteStartElement(Prefix, "change", NamespaceUri);
                    writer.WriteAttributeString("match", "@" + attribute.Name);
                    writer.WriteString(changedAttribute.Value);
                    writer.WriteEndElement();
                }
            }

            foreach (XmlAttribute attribute in changed.Attributes)
            {
                if (source.Attributes[attribute.Name] == null)
                {
                    writer.WriteStartElement(Prefix, "add", NamespaceUri);
                    writer.WriteAttributeString("type", ((int)XmlNodeType.Attribute).ToString());
                    writer.WriteAttributeString("name", attribute.Name);
                    writer.WriteString(attribute.Value);
                    writer.WriteEndElement();
                }
            }

            List<XmlNode> sourceChildren = Children(source);
            List<XmlNode> changedChildren = Children(changed);
            int common = System.Math.Min(sourceChildren.Count, changedChildren.Count);
            for (int i = 0; i < common; i++)
            {
                XmlNode sourceChild = sourceChildren[i];
                XmlNode changedChild = changedChildren[i];
                if (AreEqual(sourceChild, changedChild))
                {
                    continue;
                }

                string match = (i + 1).ToString();
                if (sourceChild.NodeType == XmlNodeType.Element && changedChild.NodeType == XmlNodeType.Element
                    && sourceChild.Name == changedChild.Name)
                {
                    writer.WriteStartElement(Prefix, "node", NamespaceUri);
                    writer.WriteAttributeString("match", match);
                    WriteElementDifferences((XmlElement)sourceChild, (XmlElement)changedChild, writer);
                    writer.WriteEndElement();
                }
                else if (sourceChild.NodeType != XmlNodeType.Element && sourceChild.NodeType == changedChild.NodeType)
                {
                    writer.WriteStartElement(Prefix, "change", NamespaceUri);
                    writer.WriteAttributeString("match", match);
                    writer.WriteString(changedChild.Value);
                    writer.WriteEndElement();
                }
                else
                {
                    WriteRemove(match, writer);
                    WriteAdd(changedChild, writer);
                }
            }

            if (sourceChildren.Count > common)
            {
                WriteRemove(sourceChildren.Count == common + 1
                    ? (common + 1).ToString()
                    : (common + 1) + "-" + sourceChildren.Count, writer);
            }

            for (int i = common; i < changedChildren.Count; i++)
            {
                WriteAdd(changedChildren[i], writer);
            }
        }

        private static List<XmlNode> Children(XmlNode node)
        {
            var children = new List<XmlNode>();
            foreach (XmlNode child in node.ChildNodes)
            {
                children.Add(child);
            }
            return children;
        }

        private static void WriteRemove(string match, XmlWriter writer)
        {
            writer.WriteStartElement(Prefix, "remove", NamespaceUri);
            writer.WriteAttributeString("match", match);
            writer.WriteEndElement();
        }

        private static void WriteAdd(XmlNode node, XmlWriter writer)
        {
            writer.WriteStartElement(Prefix, "add", NamespaceUri);
            node.WriteTo(writer);
            writer.WriteEndElement();
        }
    }
}
