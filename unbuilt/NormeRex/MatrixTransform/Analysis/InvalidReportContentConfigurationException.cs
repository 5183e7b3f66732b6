/*
 * Exception with the usual message and inner-cause constructors, plus two settable report element
 * fields.
 */
using System;

namespace NormeRex.MatrixTransform.Analysis
{
    public class InvalidReportContentConfigurationException : Exception
    {
        public InvalidReportContentConfigurationException ( string message )
            :
            base ( message )
        {
        }


        public InvalidReportContentConfigurationException ( string message, Exception innerException )
            :
            base ( message, innerException )
        {
        }


        /// <summary>
        /// Neither constructor sets this or ReportElementId, so both stay null unless assigned
        /// after construction.
        /// </summary>
        public string ReportElementName { get; set; }


        public string ReportElementId { get; set; }
    }
}
