using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
    /// <summary>
    /// One metadata item of an import: its name and the cells selection its value is read from.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "")]
    public class ImportMeta
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Selection { get; set; }
    }
}
