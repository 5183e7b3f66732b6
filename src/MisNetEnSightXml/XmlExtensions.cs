/*
 * Reads a named XML attribute of a node as a 32-bit integer, throwing ArgumentException when the
 * attribute is absent.
 */
using System;
using System.Xml;

namespace MisNetEnSightXml
{
    public static class XmlExtensions
    {
        public static Int32 AttributeValueAsInt(this XmlNode node, String attributeName)
        {
            if (node.Attributes != null && node.Attributes[attributeName] != null)
            {

                String intText = node.Attributes[attributeName].Value;

                // Non-numeric text throws FormatException; values outside the Int32 range throw
                // OverflowException.
                return Int32.Parse(intText);
            }
            else
                throw new ArgumentException("Attribute not found");


        }
    }
}
