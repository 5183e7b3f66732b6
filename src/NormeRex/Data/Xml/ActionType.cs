using System;
using System.Xml.Serialization;
using System.CodeDom.Compiler;

namespace NormeRex.Data.Xml
{
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0"), SerializableAttribute()]
    public enum ActionType
    {
        /// <remarks/>
        Approve,
        /// <remarks/>
        Disapprove,
        /// <remarks/>
        Lock,
        /// <remarks/>
        Unlock,
        /// <remarks/>
        TakeAuthorship,
        /// <remarks/>
        TakeResponsibility,
    }
}
