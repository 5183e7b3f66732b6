using System;
using System.Xml.Serialization;
using System.CodeDom.Compiler;

namespace NormeRex.Data.Xml
{
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0"), SerializableAttribute(), XmlTypeAttribute(AnonymousType=true)]
    public enum ChartTypeFitLineType
    {
        /// <remarks/>
        AutoSmooth = 0,

        /// <remarks/>
        Calculated,

        /// <remarks/>
        Defined,

        /// <remarks/>
        Curve,

        /// <remarks/>
        Spline,

        /// <remarks/>
        None,
    }
}
