using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.normerex.com/calculationlogs")]
    public enum CalculationLogLevel {
        /// <remarks/>
        None = 0,

        /// <remarks/>
        Summary = 1,

        /// <remarks/>
        Detailed = 2,

        /// <remarks/>
        Error = 3,
    }
}
