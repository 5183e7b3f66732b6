/*
 * Adds no behaviour to StringBoundProperty; it only passes the core and category on.
 */
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls.Core;

namespace NormeRex.Desktop.Controls.CustomProperties
{
    internal class XmlBoundProperty : StringBoundProperty
    {
        public XmlBoundProperty(PropertyMapperCore<string> core, BindingsCategory category) : base(core, category)
        {
        }
    }
}
