/*
 * Adds no behaviour: it forwards the core and category to StringBoundProperty, giving XML text
 * properties a separate type.
 */
using NormeRex.Data.Xml;
using NormeRex.Desktop.PropertyEditor.Core;

namespace NormeRex.Desktop.PropertyEditor.CustomProperties
{
    class XmlBoundProperty : StringBoundProperty
    {
        public XmlBoundProperty(PropertyMapperCore<string> core, BindingsCategory category)
            : base(core, category)
        { }
    }
}
