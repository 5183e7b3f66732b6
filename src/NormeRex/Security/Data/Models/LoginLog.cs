namespace NormeRex.Security.Data.Models
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using NormeRex.Security.Data.Interfaces;

    /// <summary> The login log: the log-in, log-out and lock-out operations. </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class LoginLog : IHasLogRecords
    {
        [XmlElement("Operation")]
        public LoginLogOperation[] Operation { get; set; }

        [XmlIgnore]
        public IEnumerable<ILogRecord> LogOperations
        {
            get { return this.Operation ?? new LoginLogOperation[0]; }
        }
    }
}
