namespace NormeRex.Security.Data.Models
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public enum LoginLogOperationType
    {
        Authentication,
        LogIn,
        LogOut,
        AccountLockedOut,
        LogOutTimeOut,
        Error
    }
}
