/*
 * Turns objects into XML fragments with XmlSerializer under a fixed analysis namespace and reads
 * them back. Serialize gives each item a root element name chosen by the caller and strips the
 * namespace declarations from that root. Deserialize restores the namespace on unqualified
 * elements before handing the tree to XmlSerializer. SerializeItems concatenates single fragments,
 * and DeserializeItems wraps such a concatenation in a temporary root so each top-level element is
 * read separately. Errors thrown by the XmlSerializer calls are caught and returned as empty or
 * null results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace NormeRex.MatrixTransform.EditorControl.Helpers
{
    public static class MatrixTransformAnalysisSerializer
    {
        private const string MatrixTransformAnalysisXmlNamespace =
            "http://www.normerex.com/matrixtransformanalysis";

        public static string Serialize<T>(T item, string elementName)
            where T : class
        {
            // A null item gives null, while a serializer failure gives string.Empty, so callers
            // can tell the two cases apart.
            if (item == null)
            {
                return null;
            }

            var document = new XDocument();
            try
            {
                using (var writer = document.CreateWriter())
                {
                    // The root attribute overrides the type's own root name, so one type can be
                    // written under different element names.
                    var serializer = new XmlSerializer(typeof (T), new XmlRootAttribute
                                                                     {
                                                                         ElementName = elementName,
                                                                         Namespace = MatrixTransformAnalysisXmlNamespace
                                                                     });
                    serializer.Serialize(writer, item);
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }

            if (document.Root == null)
            {
                return null;
            }

            // Remove namespace attributes.
            foreach (XAttribute xa in document.Root.Attributes().Where(xa => xa.IsNamespaceDeclaration).ToList())
            {
                // The ToList snapshot lets each declaration be removed without changing the
                // sequence that is still being enumerated.
                xa.Remove();
            }

            return document.ToString(SaveOptions.OmitDuplicateNamespaces);
        }

        public static T Deserialize<T>(string xml)
            where T : class 
        {
            // Null or empty text gives null without any parsing.
            if (string.IsNullOrEmpty(xml))
            {
                return default(T);
            }

            // Parsing happens outside the try block, so malformed text raises an XmlException to
            // the caller instead of returning null.
            XDocument document = XDocument.Parse(xml);
            if (document.Root == null)
            {
                return default(T);
            }

            // Fragments written by Serialize lose their xmlns declaration, so a root with no
            // namespace, and its elements with no namespace, are moved into the analysis
            // namespace. Without this, the XmlRootAttribute below would not match the element
            // and deserialization would fail.
            if (document.Root.Name.Namespace == XNamespace.None)
            {
                foreach (XElement element in document.Root.DescendantsAndSelf()
                                                     .Where(e => e.Name.Namespace == XNamespace.None).ToList())
                {
                    element.Name = XName.Get(element.Name.LocalName,
                                             MatrixTransformAnalysisXmlNamespace);
                }
            }

            try
            {
                using (var reader = document.Root.CreateReader())
                {
                    // The root attribute is built from the parsed root's own name, so any element
                    // name is accepted. For unqualified input, the namespace is the analysis
                    // namespace after the renaming above.
                    var serializer = new XmlSerializer(typeof (T), new XmlRootAttribute
                                                                     {
                                                                         ElementName = document.Root.Name.LocalName,
                                                                         Namespace = document.Root.Name.NamespaceName
                                                                     });

                    var o = serializer.Deserialize(reader);
                    // The 'as' cast gives null when the result is not a T, and the catch also
                    // turns any deserialization error into null.
                    return o as T;
                }
            }
            catch
            {
                return default(T);
            }
        }

        public static string SerializeItems<T>(T[] items, string elementName)
            where T : class
        {
            // Null and empty arrays both give string.Empty. Null elements contribute nothing,
            // because Serialize returns null for them and string.Concat treats null as empty.
            if (items == null || items.Length == 0)
            {
                return string.Empty;
            }

            return string.Concat(items.Select(item => Serialize(item, elementName)));
        }

        public static T[] DeserializeItems<T>(string xml)
            where T : class
        {
            // Empty input gives null rather than an empty array, so an empty array written by
            // SerializeItems reads back as null.
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }

            // Concatenated fragments have several top-level elements and do not parse as a
            // document; the temporary Root makes them parseable. Example: "<A/><A/>" becomes
            // "<Root><A/><A/></Root>" with two children.
            xml = string.Format("<Root>{0}</Root>", xml);

            XElement root = XDocument.Parse(xml).Root;
            if (root == null)
            {
                return null;
            }

            // Each child is deserialized on its own, and one that fails becomes a null entry, so
            // the array keeps one slot per element.
            return root.Elements().Select(e => Deserialize<T>(e.ToString())).ToArray();
        }
    }
}
