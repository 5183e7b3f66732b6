/*
 * Stores and reads the PC fingerprint and the hide-certificate-files setting under the
 * machine-level "Common" location of the injected primitive storage. Creating a fingerprint writes
 * it and immediately reads it back, throwing if the stored value differs. Loading throws when no
 * fingerprint is present, whereas the presence check returns false instead, including when reading
 * fails.
 */
using System;
using NormeRex.DataCertification.Gateways;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Logging;

namespace App.Certification
{
	internal class RegistryConfigGateway : IRegistryGateway
	{
		private const string PcFingerPrint = "PCFingerPrint";
		private const string HideCertificateFiles = "HideCertificateFiles";
		private readonly IPrimitiveStorage _storage;
		private readonly IPrimitiveLocation _settings;
		private readonly ILog _log;

		public RegistryConfigGateway(IPrimitiveStorage storage, ILog log)
		{
			_storage = storage ?? throw new ArgumentNullException(nameof(storage));
			_log = log ?? throw new ArgumentNullException(nameof(log));
			// The location is resolved once here, so every later read and write goes to the same
			// machine-wide settings.
			_settings = ((IPrimitiveLocation) Storage.Machine)["Common"];
		}

		private IPrimitiveStorage Storage => _storage;

		private IPrimitiveLocation Settings => _settings;

		private ILog Log => _log;

		public void CreatePcFingerPrint()
		{
			Log.Info(nameof(CreatePcFingerPrint));
			var fingerprint =
				NormeRex.DataCertification.Common.Util.PcFingerPrint.Get();
			Settings.SetString(PcFingerPrint, fingerprint);
			// The read-back compares against the trimmed stored value, so a save that does not
			// persist surfaces as an exception here.
			ValidateStoredFingerPrint(fingerprint);
		}

		private void ValidateStoredFingerPrint(string fingerprint)
		{
			Log.Info(nameof(ValidateStoredFingerPrint));
			if (ReadFingerPrint() != fingerprint)
			{
				throw new InvalidOperationException($"Failed to save the PC fingerprint to {Settings}");
			}
		}

		public string LoadPcFingerPrint()
		{
			Log.Debug(nameof(LoadPcFingerPrint));
			var fingerPrint = ReadFingerPrint();
			Log.Debug("LoadPcFingerPrint => " + fingerPrint);
			if (string.IsNullOrWhiteSpace(fingerPrint))
				throw new InvalidOperationException(
					"The PC Finger Print could not be found. " +
				    "Please run the PC Finger Print generation tool to generate PC Finger Print (note this must be performed by the system-administrator).");
			return fingerPrint;
		}

		public bool IsPcFingerPrintPresent()
		{
			Log.Info(nameof(IsPcFingerPrintPresent));
			try
			{
				var fingerprint = ReadFingerPrint();
				return !string.IsNullOrWhiteSpace(fingerprint);
			}
			catch (Exception)
			{
				return false;
			}
		}

		private string ReadFingerPrint()
		{
			// Trailing NUL characters are trimmed from the stored string; the null-conditional
			// lets a null result pass through as null.
			var fingerprint = Settings.GetString(PcFingerPrint, "")?.TrimEnd('\0');

			return fingerprint;
		}

		public bool LoadHideCertificateFiles()
		{
			return Settings.GetBool(HideCertificateFiles, false);
		}

		public void RemovePcFingerPrint()
		{
			Settings.DeleteValue(PcFingerPrint);
		}
	}
}
