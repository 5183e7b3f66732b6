namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;

    /// <remarks>A user who may have signed the protocol or the results: the Analysis program passes the users to the analysis
    /// (serialized, the extension "EnhancedSecurityUsersFullNames"), and the electronic signature table shows the signer's full
    /// name, struck through when the user is no longer valid.</remarks>
    [System.SerializableAttribute()]
    public class ElectronicSignaturesUserData {

        [XmlAttribute]
        public string UserId { get; set; }

        [XmlAttribute]
        public string UserFullName { get; set; }

        [XmlAttribute]
        public bool IsValid { get; set; }
    }
}
