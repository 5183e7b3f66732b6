/*
 * Rewrites the Min and Max attributes of the Property element named Precision, found under the
 * first child of the root's Categories element, in an XML bindings string, and returns the
 * reserialized XML; null input is returned unchanged.
 */
using System.Xml;

namespace NormeRex.Desktop.PropertyEditor.Helpers
{
  public static class DataTypeConfigurationHelper
  {
    public static string SetPrecisionRestrictions(string bindings, int min, int max = 14)
    {
      if (bindings == null)
      {
        return bindings;
      }

      var document = new XmlDocument();
      document.LoadXml(bindings);

      if (document.DocumentElement != null)
      {
        var categoriesNode = document.DocumentElement["Categories"];
        var property = categoriesNode?.FirstChild.SelectSingleNode("Property[@Name='Precision']");

        if (property?.Attributes != null)
        {
          // Min is assigned through the existing attribute, so it must already be on the element,
          // while SetAttribute adds Max if it is absent.
          property.Attributes["Min"].Value = min.ToString();
          ((XmlElement)property).SetAttribute("Max", max.ToString());
        }
      }

      return document.InnerXml;
    }
  }
}
