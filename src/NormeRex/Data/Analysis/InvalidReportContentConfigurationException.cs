/*
 * Reports an invalid report content setup and names the report element involved. It survives
 * serialization because GetObjectData writes the element name and id under fixed keys and the
 * protected constructor reads them back under the same keys.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace NormeRex.Data.Analysis
{
    [Serializable]
    public class InvalidReportContentConfigurationException : Exception
    {
        /// <summary>
        /// Neither constructor takes these values, so they stay null unless set after construction.
        /// </summary>
        public string ReportElementName { get; set; }
        public string ReportElementId { get; set; }

        public InvalidReportContentConfigurationException(string message) : base(message) { }
        public InvalidReportContentConfigurationException(string message, Exception innerException) : base(message, innerException) { }

        #region Serialization

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        protected InvalidReportContentConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context) 
        {
            // These keys must match the ones written in GetObjectData, or deserialization fails.
            ReportElementName = info.GetString("ReportElementName");
            ReportElementId = info.GetString("ReportElementId");
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Checked first, so a null info fails with a clear error before any value is added.
            if (info == null) throw new ArgumentNullException("info");
            info.AddValue("ReportElementName", ReportElementName, typeof(String));
            info.AddValue("ReportElementId", ReportElementId, typeof(String));
            // The base call stores the message, the inner exception and the other standard
            // exception state.
            base.GetObjectData(info, context);
        }

        #endregion

    }
}
