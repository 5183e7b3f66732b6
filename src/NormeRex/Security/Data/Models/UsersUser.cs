namespace NormeRex.Security.Data.Models
{
    using System.Xml.Serialization;

    [System.Serializable]
    [XmlType(AnonymousType = true)]
    public class UsersUser
    {
        [XmlElement("PasswordHistory")]
        public UsersUserRecord[] PasswordHistory { get; set; }

        [XmlAttribute]
        public string UserName { get; set; }

        [XmlAttribute]
        public string UserId { get; set; }

        [XmlAttribute]
        public string FullName { get; set; }

        [XmlAttribute]
        public string CustomFullName { get; set; }

        [XmlAttribute]
        public string Password { get; set; }

        [XmlAttribute]
        public bool Enabled { get; set; }

        [XmlAttribute]
        public bool Locked { get; set; }

        [XmlAttribute]
        public string Group { get; set; }

        [XmlAttribute]
        public UserLevel Level { get; set; }

        [XmlAttribute]
        public System.DateTime LastPasswordChange { get; set; }

        [XmlAttribute]
        public string LastLoginAttempt { get; set; }

        [XmlAttribute]
        public bool IsPasswordChangeRequired { get; set; }
    }
}
