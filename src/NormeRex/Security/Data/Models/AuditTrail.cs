namespace NormeRex.Security.Data.Models
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using NormeRex.Security.Data.Interfaces;

    /// <summary> The audit trail: one entry for each audited change. </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class AuditTrail : IHasLogRecords
    {
        [XmlElement("Entry")]
        public AuditTrailEntry[] Entry { get; set; }

        [XmlIgnore]
        public IEnumerable<ILogRecord> LogOperations
        {
            get { return this.Entry ?? new AuditTrailEntry[0]; }
        }
    }
}
