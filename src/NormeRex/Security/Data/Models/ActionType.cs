namespace NormeRex.Security.Data.Models
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    public enum ActionType {
        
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
        TakeResponsibility
    }
}
