/*
 * Adds no behaviour: it passes the core and category to StringBoundProperty, giving outer-XML
 * properties a type of their own.
 */
using NormeRex.Data.Xml;
using NormeRex.Desktop.PropertyEditor.Core;

namespace NormeRex.Desktop.PropertyEditor.CustomProperties
{
    class OuterXmlBoundProperty : StringBoundProperty
    {
        public OuterXmlBoundProperty(PropertyMapperCore<string> core, BindingsCategory category)
            : base(core, category)
        { }
    }
}
