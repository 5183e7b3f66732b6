using System.Security.Cryptography;
using System.Xml.Serialization;

using NormeRex.PlugIns.Configuration;


namespace NormeRex.DataCertification
{
  /// <summary>
  /// Serves as a representation of one row of the certification file's certification metadata.
  /// </summary>
  public class CertificateMetaData
  {

    #region Public parameterless constructor (needed for serialization/deserialization)

    /// <summary>
    /// Serves as a parameterless constructor (needed for serialization/deserialization).
    /// </summary>
    public CertificateMetaData()
    {
    }

    #endregion Public parameterless constructor (needed for serialization/deserialization)

    #region Public properties (needed for serialization/deserialization)


    /// <summary>
    /// Returns/sets the certification file's child node named "Key"'s InnerText node content.
    /// </summary>
    public string Key { get; set; }


    /// <summary>
    /// Returns/sets the certification file's child node named "Value"'s InnerText node content.
    /// </summary>
    public string Value { get; set; }


    /// <summary>
    /// Returns/sets the certification file's child node named "HexValue"'s InnerText node content.
    /// </summary>
    public string HexValue { get; set; }

    #endregion Public properties (needed for serialization/deserialization)

  } // END class CertificateMetaData

} // END namespace NormeRex.DataCertification
