namespace NormeRex.Security.Data.Models
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    public enum UserLevel
    {
        /// <remarks/>
        SystemAdministrator,

        /// <remarks/>
        UserAdministrator,

        /// <remarks/>
        User,

        /// <remarks/>
        Guest
    }
}
