using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;

using NormeRex.PlugIns.Configuration;

namespace NormeRex.DataCertification
{
  /// <summary>
  /// Static class defining some common constants.
  /// </summary>
  public static class Constants
  {

    #region Constant fields

    /// <summary>
    /// The date/time format to be used for string representations of the detailed date/time data.
    /// </summary>
    public const string DateTimeFullFormat = "MM/dd/yyyy hh:mm:ss tt";


    /// <summary>
    /// The default certificate application id.
    /// </summary>
    public const string DefaultApplicationId = "Primary Application ID";


    /// <summary>
    /// The error message that is thrown when the data file has not been specified.
    /// </summary>
    public const string ErrorMessageDataFileNotSpecified = "Data file was not specified.";


    /// <summary>
    /// The error message that is thrown when the data file could not be opened.
    /// </summary>
    public const string ErrorMessageDataFileNotExists = "Data file \"{0}\" is not exists.";


    /// <summary>
    /// The error message that is thrown when the primary identifier has not been specified.
    /// </summary>
    public const string ErrorMessagePrimaryIdentifierNotSpecified = "Primary identifier was not specified.";


    /// <summary>
    /// The error message that is thrown when an invalid certification method was specified.
    /// </summary>
    public const string ErrorMessageInvalidCertificationMethod = "Invalid certification method: {0}";


    /// <summary>
    /// The certificate file extension.
    /// </summary>
    public const string ExtensionNormeRexCertificateFile = ".normerexcert.xml";


    /// <summary>
    /// The text file extension.
    /// </summary>
    public const string ExtensionTextFile = ".txt";


    /// <summary>
    /// The name of the resource holding the key to be used for creating certificates.
    /// </summary>
    public const string ResourceNormeRexCryptKey = "NormeRex.DataCertification.NormeRexCryptKey.pfx";


    /// <summary>
    /// The error message that is thrown when the PC Finger Print could not be found.
    /// </summary>
    public const string ErrorMessagePcFingerPrintNotFound = "The PC Finger Print could not be found. Please run the PC Finger Print generation tool to generate PC Finger Print (note this must be performed by the system-administrator).";


    /// <summary>
    /// The value to use as the key for the Process metadata in the certificate.
    /// </summary>
    public const string CertificateInfoProcessKey = "Process";


    /// <summary>
    /// The value to use as the key for the UserName metadata in the certificate.
    /// </summary>
    public const string CertificateInfoUserNameKey = "UserName";


    /// <summary>
    /// The value to use as the key for the File Create datetime metadata in the certificate.
    /// </summary>
    public const string CertificateInfoFileCreationDateTimeKey = "DateTime";


    /// <summary>
    /// The NULL character that indicates the end of a REG_SZ, REG_EXPAND_SZ or REG_MULTI_SZ string in the registry.
    /// </summary>
    public const char RegistryEndOfLine = '\0';

    #endregion Constant fields

    #region Public methods

    /// <summary>
    /// Returns the list of available certification methods.
    /// </summary>
    /// <returns>The list of available certification methods.</returns>
    public static IEnumerable<CertificationMethod> GetAvailableCertificationMethods()
    {
      // The order here is the order callers receive the methods, so keep it stable if anything
      // lists or indexes them. Every method yielded here must also be accepted wherever a
      // certification method is parsed or chosen, or a listed choice would be rejected as invalid.
      yield return CertificationMethod.HashSha256;
      // This sequence is lazy and produces a fresh enumeration each time it is iterated, so
      // callers that need a fixed list should materialise it once.
      yield return CertificationMethod.HashSha256WithDigitalSignature;
      // Adding a method means adding one more yield line; nothing else in this class limits the
      // count.
      yield return CertificationMethod.DigitalSignature;
    }

    #endregion Public methods

  } // END class Constants

} // END namespace NormeRex.DataCertification
