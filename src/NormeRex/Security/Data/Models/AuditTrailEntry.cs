namespace NormeRex.Security.Data.Models
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using NormeRex.Security.Data.Interfaces;

    [System.Serializable]
    public class AuditTrailEntry : ILogRecord
    {
        [XmlAttribute(DataType = "date")]
        public System.DateTime Date { get; set; }

        [XmlAttribute(DataType = "time")]
        public System.DateTime Time { get; set; }

        [XmlAttribute]
        public string UserName { get; set; }

        [XmlAttribute]
        public string UserId { get; set; }

        [XmlAttribute]
        public string Type { get; set; }

        /// <summary> The audited change, as XML. </summary>
        [XmlText]
        public string Value { get; set; }
    }
}
