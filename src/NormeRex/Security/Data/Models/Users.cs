namespace NormeRex.Security.Data.Models
{
    using System.Xml.Serialization;

    /// <summary> The users file of the XML authentication. </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class Users
    {
        [XmlElement("User")]
        public UsersUser[] User { get; set; }

        [XmlAttribute]
        public string WindowsGroup { get; set; }

        [XmlAttribute]
        public string UserDomain { get; set; }

        [XmlAttribute]
        public bool UserManagementLocal { get; set; }

        [XmlIgnore]
        public bool UserManagementLocalSpecified { get; set; }

        [XmlAttribute]
        public bool UserManagementDomain { get; set; }

        [XmlIgnore]
        public bool UserManagementDomainSpecified { get; set; }

        /// <summary> Comma separated identity names of the local system administrators. </summary>
        [XmlAttribute]
        public string LocalSysAdmin { get; set; }

        /// <summary> The authorisation group a new user who is not a system administrator gets (the XML users gateway). </summary>
        [XmlAttribute]
        public string DefaultAuthorisationGroup { get; set; }
    }
}
