using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;

using NormeRex.PlugIns.Configuration;


namespace NormeRex.DataCertification
{
  /// <summary>
  /// Serves as an in-memory representation of a NormeRex certification metadata.
  /// </summary>
  [XmlType(TypeName = "root")]
  public class Certificate
  {
    #region Public parameterless constructor (needed for serialization/deserialization)


    /// <summary>
    /// Serves as a parameterless constructor (needed for serialization/deserialization).
    /// </summary>
    public Certificate()
    {
    }

    #endregion Public parameterless constructor (needed for serialization/deserialization)

    #region Public properties (needed for serialization/deserialization)


    /// <summary>
    /// Returns/sets the certification file's child node named "fileData"'s InnerText node content.
    /// </summary>
    [XmlElement(ElementName = "fileData")]
    public string FileData { get; set; }


    /// <summary>
    /// Returns/sets the certification file's child node named "fileName"'s InnerText node content.
    /// </summary>
    [XmlElement(ElementName = "fileName")]
    public string FileName { get; set; }


    /// <summary>
    /// Returns/sets the certification file's child node named "fileCreateDateTime"'s InnerText node content.
    /// </summary>
    [XmlElement(ElementName = "fileCreateDateTime")]
    public string FileCreationDateTime { get; set; }


    /// <summary>
    /// Returns/sets the certification file's child node named "fileModifyDateTime"'s InnerText node content.
    /// </summary>
    [XmlElement(ElementName = "fileModifyDateTime")]
    public string FileModifiedDateTime { get; set; }


    /// <summary>
    /// Returns/sets the certification file's child node named "pcFingerPrint"'s InnerText node content.
    /// </summary>
    [XmlElement(ElementName = "pcFingerPrint")]
    public string PcFingerPrint { get; set; }


    /// <summary>
    /// Returns/sets the certification file's child node named "identifier"'s InnerText node content.
    /// </summary>
    [XmlElement(ElementName = "identifier")]
    public string Identifier { get; set; }


    /// <summary>
    /// Returns/sets the certification file's certification metadata.
    /// </summary>
    public CertificateMetaData[] CertificateMetaData { get; set; }

    #endregion Public properties (needed for serialization/deserialization)

  } // END class Certificate

} // END namespace NormeRex.DataCertification
