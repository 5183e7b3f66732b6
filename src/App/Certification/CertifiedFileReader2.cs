using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using NormeRex.DataCertification;
using NormeRex.DataCertification.Gateways;
using NormeRex.PlugIns.Logging;
using Microsoft.Win32;
using NormeRex.PlugIns.Configuration;

namespace App.Certification
{
  /// <summary>
  /// Reads data files together with their details for certification.
  /// </summary>
  internal class CertifiedFileReader2
  {

  #region Fields

    /// <summary>
    /// Stores the <see cref="IFileGateway"/> implementation through which file operations will be performed.
    /// </summary>
    private readonly IFileGateway fileGateway;


    /// <summary>
    /// Stores the <see cref="ILog"/> instance in which cerification operations will be logged.
    /// </summary>
    private readonly ILog log;

    #endregion Fields

    #region Constructor

    /// <summary>
    /// The constructor.
    /// </summary>
    /// <param name="fileGateway">
    /// <para>
    /// The file gateway component through which we will be interacting with the file system.
    /// </para>
    /// <para>
    /// Required argument.
    /// </para>
    /// </param>
    /// <param name="log">
    /// <para>
    /// The instance that will log information from our activities.
    /// </para>
    /// <para>
    /// Required argument.
    /// </para>
    /// </param>
    public CertifiedFileReader2(IFileGateway fileGateway, ILog log)
    {
      // Both dependencies are checked here, so the private properties never return null and later
      // methods can call them without guards.
      if(fileGateway == null)
      {
        throw new ArgumentNullException("fileGateway");
      }

      this.fileGateway = fileGateway;
      // The null check on log throws before any field other than fileGateway is set, so a failed
      // construction never leaves a half-usable instance.
      this.log = log ?? throw new ArgumentNullException("log");
    }

    #endregion Constructor


    #region Private properties

    /// <summary>
    /// Returns the instance through which file operations are performed.
    /// </summary>
    private IFileGateway FileGateway
    {
      get
      {
        return this.fileGateway;
      }
    }


    /// <summary>
    /// Returns the log that will document what this instance has done.
    /// </summary>
    private ILog Log
    {
      get
      {
        return this.log;
      }
    }


    #endregion Private properties

    #region Desktop utility methods

    /// <summary>
    /// Return the instance of <see cref="CertifiedFileData"/> containing the loaded data file data.
    /// </summary>
    /// <param name="filePath">
    /// <para>
    /// The path of the data file to be loaded.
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
    /// <param name="metaData">
    /// <para>
    /// Metadata to attach to the certificate.
    /// </para>
    /// <para>
    /// Optional argument. If not specified the certificate will not contain extra metadata.
    /// </para>
    /// </param>
    /// <returns>
    /// Returns an instance holding the data of the specified file.
    /// </returns>
    public CertifiedFileData LoadFileCertificationData(string filePath, string pcFingerPrint, string identifier,
      CertificateMetaData[] metaData = null)
    {
      // The fingerprint and identifier are written to the log as plain text along with the path,
      // so anything passed in here ends up in the log output.
      this.Log.Info("CertifiedFileReader.LoadFileCertificationData(" + filePath + ", " + pcFingerPrint + ", " + identifier + ")",
        DefaultException.NoException);
      // FileInfo does not throw for a missing file; a path that does not exist reaches
      // ReadFileContent, and its timestamps read as a fixed default rather than real values.
      FileInfo fileInfo = new FileInfo(filePath);
      // Timestamps are taken in UTC, so a certificate made and checked in different time zones
      // still compares the same instants. The name passed on is the short name only, so moving the
      // file to another folder does not change the name check.
      return new CertifiedFileData(this.FileGateway.ReadFileContent(fileInfo), fileInfo.Name, fileInfo.FullName,
        fileInfo.CreationTimeUtc, fileInfo.LastWriteTimeUtc, pcFingerPrint, identifier, metaData);
    }

    #endregion Desktop utility methods

  } // END class CertifiedFileReader2

} // END namespace App.Certification
