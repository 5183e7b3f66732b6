/*
 * Validates data files against certificate files and reads certificate metadata. Every call goes
 * through the protected file operations' Execute. The certificate file name comes from the XML
 * gateway, which falls back to a legacy name when the current one does not exist on disk.
 * Validation passes the shared identifier and method, the settings flag for a local certificate
 * and the registry's PC fingerprint to the resolved validator. It turns the returned messages into
 * one text that is empty when there are none, and turns any exception into a fixed error string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.DataCertification.Gateways;
using NormeRex.PlugIns;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.DataCertification
{
	public class NormeRexCertificateValidator : ICertificateValidator
	{
		private readonly IProtectedFileOperations _fileOperations;
		private readonly ICertificateValidationSettings _validationSettings;
		private readonly global::NormeRex.DataCertification.IValidator _certificateValidator;
		private readonly IXmlGateway _xmlGateway;
		private readonly IRegistryGateway _registryGateway;
		private readonly ILog _log;

		/// <summary>
		/// Dependencies are resolved once from the container; only the container itself is
		/// null-checked here.
		/// </summary>
		public NormeRexCertificateValidator(IDependencyContainer container)
		{
			if(container is null) throw new ArgumentNullException(nameof(container));

			_fileOperations = container.Resolve<IProtectedFileOperations>();
			_validationSettings = container.Resolve<ICertificateValidationSettings>();
			_certificateValidator = container.Resolve<global::NormeRex.DataCertification.IValidator>();
			_xmlGateway = container.Resolve<IXmlGateway>();
			_registryGateway = container.Resolve<global::NormeRex.DataCertification.Gateways.IRegistryGateway>();
			_log = container.Resolve<ILog>();
			Log.Debug("NormeRexCertificateValidator instance created.");
		}

		private IProtectedFileOperations FileOperations => _fileOperations;
		private ICertificateValidationSettings ValidationSettings => _validationSettings;
		private global::NormeRex.DataCertification.IValidator CertificateValidator => _certificateValidator;
		private IXmlGateway XmlGateway => _xmlGateway;
		private IRegistryGateway RegistryGateway => _registryGateway;

		private ILog Log => _log;

		public string ValidateFile(string dataFilePath)
		{
			// Because this goes through the batch path, an empty result is filtered out and
			// FirstOrDefault yields null; the two-argument overload returns the empty string
			// instead.
			return ValidateFiles(new[] {dataFilePath}).FirstOrDefault();
		}

		public string ValidateFile(string dataFilePath, string certificateFilePath)
		{
			var localCertificateRequired = IsLocalCertificateRequired();
			return ExecuteValidation(dataFilePath, certificateFilePath, localCertificateRequired);
		}

		public string[] ValidateFiles(IEnumerable<string> dataFilePaths)
		{
			// The input is materialised once so it is not enumerated twice; a null sequence makes
			// ToArray throw ArgumentNullException.
			var filePaths = dataFilePaths as string[] ?? dataFilePaths.ToArray();
			if(!filePaths.Any()) return Array.Empty<string>();

			// The setting is read once for the whole batch, so every file in it is checked with
			// the same flag.
			var localCertificateRequired = IsLocalCertificateRequired();
			return filePaths.Select(p => ExecuteValidation(p, localCertificateRequired))
				.Where(check => !string.IsNullOrEmpty(check))
				.ToArray();
		}

		public string GetCertificateFilePath(string dataFilePath)
		{
			return FileOperations.Execute(_=> GetCertificateFileName(_), dataFilePath);
		}

		private bool IsLocalCertificateRequired()
		{
			return ValidationSettings.IsLocalCertificateRequired;
		}

		/// <summary>
		/// Metadata is read from whichever certificate file name GetCertificateFileName settles on,
		/// and each key/value pair becomes a MetaDataData with ShortName and Value.
		/// </summary>
		public MetaDataData[] GetCertificateMetaData(string filePath)
		{
			return FileOperations.Execute(_ =>
			{
				var metaData = XmlGateway.GetCertificationMetaData(GetCertificateFileName(_));
				return metaData.Select(pair => new MetaDataData {ShortName = pair.Key, Value = pair.Value}).ToArray();
			}, filePath);
		}

		private string ExecuteValidation(string dataFilePath, bool localCertificateRequired)
		{
			// This Execute overload carries the flag as an extra argument instead of capturing it
			// in a lambda.
			return _fileOperations.Execute<bool, string>(ValidateExistingCertificate, dataFilePath, localCertificateRequired);
		}

		private string ExecuteValidation(string dataFilePath, string certificateFilePath, bool localCertificateRequired)
		{
			return _fileOperations.Execute(_ => ValidateExistingCertificate(_, certificateFilePath, localCertificateRequired), dataFilePath);
		}

		private string ValidateExistingCertificate(string dataFilePath, bool localCertificateRequired)
		{
			return ValidateExistingCertificate(dataFilePath, GetCertificateFileName(dataFilePath), localCertificateRequired);
		}

		private string ValidateExistingCertificate(string dataFilePath, string certificateFilePath, bool localCertificateRequired)
		{
			Log.Debug($"{nameof(NormeRexCertificateValidator)}.ValidateFile({dataFilePath}, {certificateFilePath}, {localCertificateRequired})");
			try
			{
				var msgs = CertificateValidator.ValidateCertificateFile(dataFilePath, CertificationConstants.PrimaryIdentifier,
					certificateFilePath, CertificationConstants.Method, localCertificateRequired,
					RegistryGateway.LoadPcFingerPrint()).ToList();
				return ReturnValidationResult(dataFilePath, msgs);
			}
			catch(Exception error)
			{
				Log.Error("Error in file validation " + dataFilePath, error);
				return "Error in file validation";
			}
		}

		private static string ReturnValidationResult(string dataFilePath, List<string> messages)
		{
			// For example, the messages "A" and "B" for "d.xml" become "A for d.xml." and "B for
			// d.xml." on a second line indented four spaces; no messages give an empty string.
			return string.Join(Environment.NewLine + "    ",
				messages.Select(msg => msg + " for " + dataFilePath + "."));
		}

		private string GetCertificateFileName(string dataFilePath) 
		{
			var fileName = XmlGateway.GetCertificateFileName(dataFilePath);
			// The legacy name is returned even if that file does not exist either.
			if(!System.IO.File.Exists(fileName))
			{
				fileName = XmlGateway.GetCertificateFileNameLegacy(dataFilePath);
			}
			return fileName;
		}
	}
}
