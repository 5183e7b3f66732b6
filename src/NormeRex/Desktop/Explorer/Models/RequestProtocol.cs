/*
 * Plain data for a protocol request, serialized with XmlSerializer: identifiers and file names
 * become XML attributes, while Description and OtherSignificant have no XmlAttribute and become
 * child elements.
 */
using System.Xml.Serialization;

namespace NormeRex.Desktop.Explorer.Models
{
    public class RequestProtocol
    {
        [XmlAttribute]
        public string AssayName
        { get; set; }

        [XmlAttribute]
        public string Manufacturer
        { get; set; }

        [XmlAttribute]
        public string ProductCode
        { get; set; }

        public string Description
        { get; set; }

        public string OtherSignificant
        { get; set; }

        [XmlAttribute]
        public string ExampleRawDataFileName
        {
            get; set;
        }

        [XmlAttribute]
        public string KitInsertPDFFileName
        {
            get; set;
        }

        [XmlAttribute]
        public string OtherFilesArchiveFileName
        {
            get; set;
        }
    }
}
