using System;
using System.Security.Cryptography;
using System.Xml.Serialization;

using NormeRex.PlugIns.Configuration;


namespace App.Certification
{
  /// <summary>
  /// Holds the data of a data file to be certified or verified.
  /// </summary>
  internal class CertifiedFileData
  {
    #region Fields

    /// <summary>
    /// All fields are readonly and set once in the constructor, so an instance never changes after
    /// it is built. Arrays passed in are stored by reference, not copied.
    /// </summary>
    private readonly string data;
    private readonly string fileName;
    private readonly string fullFileName;
    private readonly DateTime createDateTime;
    private readonly DateTime modifyDateTime;
    private readonly string pcFingerPrint;
    private readonly string identifier;
    /// <summary>
    /// This may be null when the caller gave no metadata; readers must allow for that.
    /// </summary>
    private readonly NormeRex.DataCertification.CertificateMetaData[] certificateMetaData;

    #endregion Fields

    #region Constructor

    /// <summary>
    /// The constructor.
    /// </summary>
    /// <param name="fileContent">
    /// <para>
    /// The fileContent of the selected data file.
    /// </para>
    /// <para>
    /// Required argument.
    /// </para>
    /// </param>
    /// <param name="fileName">
    /// <para>
    /// The file name of the selected data file.
    /// </para>
    /// <para>
    /// Required argument.
    /// </para>
    /// </param>
    /// <param name="fullFileName">
    /// <para>
    /// The full file name of the selected data file.
    /// </para>
    /// <para>
    /// Required argument.
    /// </para>
    /// </param>
    /// <param name="createDateTime">
    /// <para>
    /// The creation datetime of the selected data file.
    /// </para>
    /// <para>
    /// Required argument.
    /// </para>
    /// </param>
    /// <param name="modifyDateTime">
    /// <para>
    /// The file modification datetime of the selected data file.
    /// </para>
    /// <para>
    /// Required argument.
    /// </para>
    /// </param>
    /// <param name="pcFingerPrint">
    /// <para>
    /// The PC Finger Print.
    /// </para>
    /// <para>
    /// Required argument.
    /// </para>
    /// </param>
    /// <param name="identifier">
    /// <para>
    /// The primary identifier.
    /// </para>
    /// <para>
    /// Required argument.
    /// </para>
    /// </param>
    /// <param name="certificateMetaData">
    /// <para>
    /// An array of metadata to be attached to the certified file.
    /// </para>
    /// <para>
    /// Optional argument.
    /// </para>
    /// </param>
    public CertifiedFileData(string fileContent, string fileName, string fullFileName, DateTime createDateTime, DateTime modifyDateTime, string pcFingerPrint, string identifier,
      NormeRex.DataCertification.CertificateMetaData[] certificateMetaData)
    {
      // No argument is validated here, so null content, names, fingerprint or identifier are
      // stored as given and only fail later where they are used.
      this.data = fileContent;
      this.fileName = fileName;
      this.fullFileName = fullFileName;
      this.createDateTime = createDateTime;
      this.modifyDateTime = modifyDateTime;
      this.pcFingerPrint = pcFingerPrint;
      this.identifier = identifier;
      this.certificateMetaData = certificateMetaData;
    }

    #endregion Constructor

    #region Public properties

    /// <summary>
    /// Returns the data-contents of the selected file.
    /// </summary>
    public string Data
    {
      get
      {
        return this.data;
      }
    }


    /// <summary>
    /// Returns the name of the selected file.
    /// </summary>
    public string FileName
    {
      get
      {
        return this.fileName;
      }
    }


    /// <summary>
    /// Returns the full name of the selected file.
    /// </summary>
    public string FullFileName
    {
      get
      {
        return this.fullFileName;
      }
    }


    /// <summary>
    /// Returns the creation datetime of the selected file.
    /// </summary>
    public DateTime CreateDateTime
    {
      get
      {
        return this.createDateTime;
      }
    }


    /// <summary>
    /// Returns the creation datetime of the selected file as its string value.
    /// </summary>
    public string CreateDateTimeText
    {
      get
      {
        // DateTimeFullFormat uses a 12-hour clock with an AM/PM marker and whole seconds, so
        // sub-second differences vanish. For example, 14:05:09.7 on 3 March 2021 gives "03/03/2021
        // 02:05:09 PM".
        return this.CreateDateTime.ToString(NormeRex.DataCertification.Constants.DateTimeFullFormat);
      }
    }


    /// <summary>
    /// Returns the modification datetime of the selected file.
    /// </summary>
    public DateTime ModifyDateTime
    {
      get
      {
        return this.modifyDateTime;
      }
    }


    /// <summary>
    /// Returns the modification datetime of the selected file as its string value.
    /// </summary>
    public string ModifyDateTimeText
    {
      get
      {
        // Uses the same format as the creation text, so both timestamps compare with the same
        // one-second precision and culture dependence.
        return this.ModifyDateTime.ToString(NormeRex.DataCertification.Constants.DateTimeFullFormat);
      }
    }


    /// <summary>
    /// Returns the PC Finger Print.
    /// </summary>
    public string PcFingerPrint
    {
      get
      {
        return this.pcFingerPrint;
      }
    }


    /// <summary>
    /// Returns the primary identifier.
    /// </summary>
    public string Identifier
    {
      get
      {
        return this.identifier;
      }
    }


    /// <summary>
    /// Returns the metadata to be attached to the selected file.
    /// </summary>
    public NormeRex.DataCertification.CertificateMetaData[] CertificateMetaData
    {
      get
      {
        return this.certificateMetaData;
      }
    }

    #endregion Public properties

  } // END class CertifiedFileData

} // END namespace App.Certification
