using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
    /// <summary>
    /// The way data is brought into an assay run.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "")]
    public enum ImportMethod
    {
        None,
        Default,
        Direct,
        Cells,
        ParseCells,
        MIS,
        Custom,
        Script,
        Event,
    }
}
