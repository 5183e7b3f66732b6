using System;
using System.Xml.Serialization;
using System.CodeDom.Compiler;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// Specifies the type of an advice message.
	/// </summary>
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0"), SerializableAttribute(), XmlTypeAttribute(Namespace = "http://www.normerex.com/matrixtransformanalysis")]
    public enum AdviceMessageType 
    {
        /// <remarks/>
        Text,
        /// <remarks/>
        Information,
        /// <remarks/>
        Warning,
        /// <remarks/>
        Note,
        /// <remarks/>
        Error 
    }
}
