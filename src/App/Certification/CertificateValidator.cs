/*
 * Checks a data file against a certificate file and returns error strings, where an empty result
 * means no errors were found. A missing or corrupted certificate comes back as a single message
 * rather than an exception, while any other failure is logged and rethrown to the caller.
 * Otherwise the certificate is read, a hash strategy is picked from the certification method, the
 * data file's digest is loaded with the PC fingerprint and primary identifier, and a verifier
 * compares the two.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NormeRex.DataCertification;
using NormeRex.DataCertification.Exceptions;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;

namespace App.Certification
{
	internal class CertificateValidator : FileProcessor, IValidator
	{
		private readonly ILog _log;

		internal CertificateValidator(IDependencyContainer container) : base(container)
		{
			_log = container.Resolve<ILog>();
			container.Resolve<X509CertificateKeys>();
		}

		private ILog Log => _log;

		public IEnumerable<string> ValidateCertificateFile(string dataFilePath, string primaryIdentifier,
			string certificateFilePath,
			CertificationMethod certificationMethod, bool checkIsFromThisPc, string pcFingerPrint)
		{
			Log.Info($"Validator.ValidateCertificateFile({dataFilePath}, {certificateFilePath})");
			Log.Debug($"dataFilePath: {dataFilePath}\n" +
			          $" primaryIdentifier: {primaryIdentifier}\n" +
			          $" myAssayCertificatePath: {certificateFilePath}\n " +
			          $"method: {certificationMethod}\n " +
			          $"checkIsFromThisPc: {checkIsFromThisPc}\n " +
			          $"pcFingerPrint: {pcFingerPrint}");
			// Input checks run before the try block, so anything they throw reaches the caller
			// without the error log entry below.
			ValidateInputs(dataFilePath, primaryIdentifier, certificationMethod);

			try
			{
				return ValidateCertificate(dataFilePath, primaryIdentifier, certificateFilePath,
					certificationMethod, checkIsFromThisPc, pcFingerPrint);
			}
			catch (Exception exception)
			{
				Log.Error("Failed to ValidateCertificateFile.", exception);
				throw;
			}
		}

		private IEnumerable<string> ValidateCertificate(string dataFilePath, string primaryIdentifier,
			string certificateFilePath,
			CertificationMethod certificationMethod, bool checkIsFromThisPc, string pcFingerPrint)
		{
			// A null result means the certificate was read; any other value becomes the only entry
			// of the returned array.
			string error = TryReadCertificate(certificateFilePath, out var certificate);
			if (error != null)
				return new[] {error};

			var hashFunction = CryptographicHashFunctionProvider.ResolveStrategy(certificationMethod);
			var filesDigest = CertifiedFileReader.LoadFileCertificationData(dataFilePath, pcFingerPrint, primaryIdentifier);
			var certificateVerifier = new CertificateVerifier(hashFunction);
			var resultFlags = checkIsFromThisPc ? ResultFlags.Enabled : ResultFlags.None;
			// ToArray evaluates the codes once, so the log line and the returned result share the
			// same set.
			var errorCodes = certificateVerifier.Verify(filesDigest, certificate, resultFlags).ToArray();

			LogErrorCodes(errorCodes);

			return errorCodes;
		}

		private string TryReadCertificate(string certificateFilePath, out Certificate certificate)
		{
			certificate = null;
			if (!File.Exists(certificateFilePath))
			{
				return "Certificate file not found";
			}

			try
			{
				certificate = XmlGateway.ReadCertificate(certificateFilePath);
				return null;
			}
			catch (CertificateFileCorruptedException exception)
			{
				// Only corruption is turned into a message; other read exceptions propagate to
				// ValidateCertificateFile, which logs and rethrows them.
				Log.Error("Failed to ValidateCertificateUnsafe.", exception);
				return "The certificate file is corrupted";
			}
		}

		private void LogErrorCodes(IReadOnlyCollection<string> errorCodes)
		{
			Log.Info(!errorCodes.Any()
				? "Certificate validated. No error codes."
				: "Certificate validated. Error codes found: " + string.Join(", ", errorCodes));
		}
	}
}
