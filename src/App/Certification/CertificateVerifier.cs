using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using NormeRex.DataCertification;
using NormeRex.DataCertification.Gateways;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Configuration;

namespace App.Certification
{
  /// <summary>
  /// Verifies data files against their certificates.
  /// </summary>
  class CertificateVerifier
  {
    #region Fields

    /// <summary>
    /// Stores the instance used for hashing.
    /// </summary>
    private readonly ICertificationStrategy hashFunction;

    #endregion Fields

    #region Constructor

    /// <summary>
    /// The constructor.
    /// </summary>
    /// <param name="hashFunction">
    /// <para>
    /// The hash function to use when calculation hashes.
    /// </para>
    /// <para>
    /// Required argument.
    /// </para>
    /// </param>
    public CertificateVerifier(ICertificationStrategy hashFunction)
    {
      if(hashFunction == null)
      {
        throw new ArgumentNullException("hashFunction");
      }

      this.hashFunction = hashFunction;
    }

    #endregion Constructor

    #region Private properties

    /// <summary>
    /// Returns the instance used for hashing.
    /// </summary>
    private ICertificationStrategy HashFunction
    {
      get
      {
        return this.hashFunction;
      }
    }

    #endregion Private properties

    #region Public methods

    /// <summary>
    /// Verifies current data file against the certification data loaded from certification file.
    /// </summary>
    /// <param name="fileData">
    /// <para>
    /// The verifying fileData.
    /// </para>
    /// <para>
    /// Required argument.
    /// </para>
    /// </param>
    /// <param name="originalFileData">
    /// <para>
    /// The original fileData (the verification data).
    /// </para>
    /// <para>
    /// Required argument.
    /// </para>
    /// </param>
    /// <param name="pcFingerPrintVerificationLevel">
    /// <para>
    /// Specifies whether to also validate the PC Finger Print.
    /// </para>
    /// <para>
    /// Required argument.
    /// </para>
    /// </param>
    /// <returns>Returns a sequence of validation problems (if any).
    /// </returns>
    public IEnumerable<string> Verify(CertifiedFileData fileData, Certificate originalFileData, ResultFlags pcFingerPrintVerificationLevel)
    {
      // The fingerprint check runs only when the Enabled flag is set; other flag values skip it
      // entirely and no message about the PC is produced.
      if(pcFingerPrintVerificationLevel.HasFlag(ResultFlags.Enabled))
      {
        if(!this.IsPcFingerPrintValid(fileData, originalFileData))
        {
          yield return "The certificate file was not created on this PC";
        }
      }

      // Each check is independent and every failing one is reported, so a single verification can
      // yield several messages. The sequence is lazy: nothing is checked until the caller
      // enumerates it.
      if(!this.HashFunction.VerifyProof(fileData.Data, originalFileData.FileData))
      {
        yield return "The data in the file has changed";
      }

      if(!this.HashFunction.VerifyProof(fileData.FileName, originalFileData.FileName))
      {
        yield return "The filename of the data file has changed";
      }

      // The stored timestamp is compared as text formatted with DateTimeFullFormat, so this format
      // must match the one used when the certificate was made or every file will report a changed
      // time.
      if(!this.HashFunction.VerifyProof(fileData.CreateDateTimeText, originalFileData.FileCreationDateTime))
      {
        yield return "The created date/time stamp of the data file has changed";
      }

      if(!this.HashFunction.VerifyProof(fileData.ModifyDateTimeText, originalFileData.FileModifiedDateTime))
      {
        // Equal stored created and modified texts mean the file was unchanged since creation at
        // certification time, so a mismatch now is reported as a first modification rather than a
        // changed date.
        yield return originalFileData.FileCreationDateTime == originalFileData.FileModifiedDateTime
          ? "The data file has been modified since it was first created"
          : "The data file's modified date has changed";
      }

      // The identifier is checked last, so its message appears at the end of the list when several
      // checks fail.
      if(!this.HashFunction.VerifyProof(fileData.Identifier, originalFileData.Identifier))
      {
        yield return "The certificate file was not created by the expected primary application";
      }
    }


    /// <summary>
    /// Verifies that the certificate was created on this PC.
    /// </summary>
    /// <param name="certificateData">
    /// <para>
    /// The certified file data.
    /// </para>
    /// <para>
    /// Required argument.
    /// </para>
    /// </param>
    /// <param name="loadedCertificate">
    /// <para>
    /// The loaded certificate.
    /// </para>
    /// <para>
    /// Required argument.
    /// </para>
    /// </param>
    /// <returns>
    /// Returns <see langword="true"/> if the PC Finger Print matches; otherwise, <see langword="false"/>.
    /// </returns>
    private bool IsPcFingerPrintValid(CertifiedFileData certificateData, Certificate loadedCertificate)
    {
      // The fingerprint is also tried with a trailing NUL because a value read from a registry
      // string can keep its terminator; accepting either form lets certificates match whichever
      // way the fingerprint was captured. A null fingerprint still becomes a one-character string
      // in the second candidate.
      return (new string[] { certificateData.PcFingerPrint, certificateData.PcFingerPrint + '\0' })
        .Any(fingerPrint => this.HashFunction.VerifyProof(fingerPrint, loadedCertificate.PcFingerPrint));
    }

    #endregion Public methods

  } // END class CertificateVerifier

} // END namespace App.Certification
