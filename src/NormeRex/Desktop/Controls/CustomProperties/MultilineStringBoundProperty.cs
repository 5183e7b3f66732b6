/*
 * Adds no behavior to StringBoundProperty; AdvancedStringEditor checks for this type to put its
 * text box into multi-line mode.
 */
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls.Core;

namespace NormeRex.Desktop.Controls.CustomProperties
{
    internal class MultilineStringBoundProperty : StringBoundProperty
    {
        public MultilineStringBoundProperty(PropertyMapperCore<string> core, BindingsCategory category)
            : base(core, category)
        {

        }

    }
}
