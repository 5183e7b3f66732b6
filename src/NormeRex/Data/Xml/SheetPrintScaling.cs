using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
    [Serializable]
    [XmlType(Namespace = "")]
    public enum SheetPrintScaling
    {
        None,
        Width,
        Height,
        WidthAndHeight,
    }
}
