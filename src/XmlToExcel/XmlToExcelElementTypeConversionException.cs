using System;

namespace XmlToExcel
{
    /// <summary>
    /// Thrown when a report XML element holds values that cannot be turned into its object model.
    /// </summary>
    public class XmlToExcelElementTypeConversionException : Exception
    {
        public XmlToExcelElementTypeConversionException(string message)
            : base(message)
        {
        }
    }
}
