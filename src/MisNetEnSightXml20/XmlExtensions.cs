/*
 * Extensions for XmlNode that read an attribute as an int and run one XPath expression against
 * every node of a list, joining the results into one lazily produced sequence.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace MisNetEnSightXml20
{
    public static class XmlExtensions
    {
        public static int AttributeValueAsInt(this XmlNode node, string attributeName)
        {
            if (node.Attributes != null)
            {
                string value = node.Attributes[attributeName].Value;
                // Int32.Parse turns text "12" into 12 and throws on non-numeric or out-of-range
                // text.
                return Int32.Parse(value);
            }
            // Reached only when the node has no attribute collection at all.
            throw new ArgumentException("Attribute not found");
        }

        public static IEnumerable<XmlNode> SelectNodesFromNodeList(this System.Xml.XmlNodeList nodeList,
                                                                          string expression)
        {
            foreach (XmlNode node in nodeList)
            {
                if (node != null)
                {
                    foreach (XmlNode selectNode in node.SelectNodes(expression))
                    {
                        // Matches are yielded in list order, so a node matched from two list
                        // entries appears twice.
                        yield return selectNode;
                    }
                }
            }
        }
    }
}
