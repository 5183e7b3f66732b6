/*
 * Converts objects of a chosen type to and from XML strings, with the root element placed in a
 * fixed namespace. Serialize writes through XmlSerializer into an XDocument, then prints it.
 * Deserialize adopts that namespace when input lacks one. The array methods join single-item
 * strings end to end, then split them back by wrapping them in a temporary root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace NormeRex.Data.MatrixTransform
{
  public static class MtaSerializer
  {
    private const string Namespace = "http://www.normerex.com/matrixtransformanalysis";

    public static string Serialize<T>(T item, string elementName) where T : class
    {
      if (item == null)
        return null;

      // serialize to xml
      var doc = new XDocument();
      try
      {
        // Stripping the xmlns declarations off the root only makes sense after the writer is
        // disposed and the document is complete.
        using (XmlWriter writer = doc.CreateWriter())
        {
          var serializer = new XmlSerializer(typeof(T),
            new XmlRootAttribute { ElementName = elementName, Namespace = Namespace });
          serializer.Serialize(writer, item);
        }
      }
      catch (Exception)
      {
        // A failed write returns null, like the other failure paths.
        return null;
      }

      if (doc.Root == null)
        return null;

      // write xml to string
      foreach (var x in doc.Root.Attributes().Where(x => x.IsNamespaceDeclaration).ToList()) x.Remove();
      return doc.ToString(SaveOptions.OmitDuplicateNamespaces);
    }

    public static T Deserialize<T>(string xml) where T : class
    {
      if (string.IsNullOrEmpty(xml)) return null;
      // Malformed XML throws here, outside the try, rather than returning null.
      var doc = XDocument.Parse(xml);
      if (doc.Root == null) return null;

      // if the namespace is not provided, use the expected one
      if (doc.Root.Name.Namespace == XNamespace.None)
      {
        doc.Root.Name = XName.Get(doc.Root.Name.LocalName, Namespace);
      }

      // deserialize
      try
      {
        using (XmlReader reader = doc.Root.CreateReader())
        {
          var serializer = new XmlSerializer(typeof(T),
            new XmlRootAttribute { ElementName = doc.Root.Name.LocalName, Namespace = doc.Root.Name.NamespaceName });
          var item = serializer.Deserialize(reader);
          return item as T;
        }
      }
      catch (Exception)
      {
        return null;
      }
    }

    public static string SerializeItems<T>(T[] items, string elementName) where T : class
    {
      if (items == null || items.Length == 0) return string.Empty;
      // Items that serialize to null add nothing, since string.Concat treats null as empty.
      return string.Concat(items.Select(item => Serialize(item, elementName)));
    }

    public static T[] DeserializeItems<T>(string xml) where T : class
    {
      if (string.IsNullOrEmpty(xml)) return null;

      // A list of sibling elements is not valid XML on its own. Wrapping it gives one root, and
      // each child is parsed separately, so a failing child yields a null entry.
      xml = string.Concat("<Root>", xml, "</Root>");
      XElement doc = XDocument.Parse(xml).Root;

      return null == doc
        ? null
        : doc.Elements().Select(x => Deserialize<T>(x.ToString())).ToArray();
    }
  }
}
