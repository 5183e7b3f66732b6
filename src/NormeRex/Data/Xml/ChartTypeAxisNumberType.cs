using System;
using System.Xml.Serialization;
using System.CodeDom.Compiler;

namespace NormeRex.Data.Xml
{
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0"), SerializableAttribute(), XmlTypeAttribute(AnonymousType=true)]
    public enum ChartTypeAxisNumberType
    {
        /// <remarks/>
        Numeric = 0,

        /// <remarks/>
        Time = 1,
    }
}
