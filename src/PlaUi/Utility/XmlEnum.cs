/*
 * Yields the Name of each XmlEnumAttribute found on the given enum type's fields, in
 * Enum.GetValues order, and skips values whose field has no such attribute.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace PlaUi.Utility
{

  class XmlEnum
  {
    public static IEnumerable<string> GetXmlEnumAttributeAsStrings(System.Type type)
    {
      foreach (var value in System.Enum.GetValues(type))
      {
        var xmlEnumAttribute = value.GetType()
          .GetField(value.ToString())
          .GetCustomAttributes(false)
          .OfType<XmlEnumAttribute>()
          .FirstOrDefault();

        if (xmlEnumAttribute != null)
        {
          yield return xmlEnumAttribute.Name;
        }
      }
    }
  }
}
