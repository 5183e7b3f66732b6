using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
    /// <summary>
    /// How far an exported Word report is protected against editing.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "")]
    public enum ReportProtectWord
    {
        NoProtection,
        AllContent,
        AllElements,
        ReportElementsOnly,
        OnlyResults,
        FormFieldsOnly,
        AllowEditing,
    }
}
