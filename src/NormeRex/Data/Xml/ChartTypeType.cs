using System;
using System.Xml.Serialization;
using System.CodeDom.Compiler;

namespace NormeRex.Data.Xml
{
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0"), SerializableAttribute(), XmlTypeAttribute(AnonymousType=true)]
    public enum ChartTypeType
    {
        /// <remarks/>
        ScatterXY = 0,

        /// <remarks/>
        [XmlEnumAttribute("3DPlate")]
        Item3DPlate = 1,

        /// <summary>A chart of each position of the plate, tagged by the position.</summary>
        Map = 2,
    }
}
