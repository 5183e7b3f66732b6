using System;

namespace AssayPlugIns.Utility
{
    class EnumHelpers
    {
        /// <summary>
        /// Gets the name of XML enum attribute.
        /// </summary>
        /// <param name="EnumType">The Type of the enum. e.g. typeof(MantaResultsTest.ProtocolGrouped.Protocol)</param>
        /// <param name="value">The value e.g ProtocolGroupedProtocol.Cal</param>
        /// <returns>e.g. Cal</returns>
        public static string GetXmlEnumAttributeName(Type enumType, object value)
        {
            // Throws if the value is not defined in the enum or carries no XmlEnum attribute.
            System.Reflection.FieldInfo fi = enumType.GetField(Enum.GetName(enumType, value));
            System.Xml.Serialization.XmlEnumAttribute attribute = fi.GetCustomAttributes(typeof(System.Xml.Serialization.XmlEnumAttribute), false)[0] 
                as System.Xml.Serialization.XmlEnumAttribute;
            return attribute.Name;
        }
    }
}
