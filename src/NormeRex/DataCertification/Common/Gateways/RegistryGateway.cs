/*
 * Stores and reads certification settings under HKEY_LOCAL_MACHINE\Software\NormeRex\Common: a PC
 * fingerprint value, written by CreatePcFingerPrint and then loaded on demand, and an optional
 * flag for hiding certificate files. Loading throws InvalidOperationException when the fingerprint
 * is absent, which IsPcFingerPrintPresent turns into false.
 */
using System;
using Helpers;
using Microsoft.Win32;
using NormeRex.DataCertification.Common.Util;

namespace NormeRex.DataCertification.Common.Gateways
{
	public static class RegistryGateway
	{
		public static void CreatePcFingerPrint()
		{
			// Opens the key writable first and creates it only if it does not exist; an existing
			// value is overwritten.
			RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(RegistryGateway.PathNormeRexDataCertificationCommon, true);
			if (registryKey == null)
			{
				registryKey = Registry.LocalMachine.CreateSubKey(RegistryGateway.PathNormeRexDataCertificationCommon, RegistryKeyPermissionCheck.ReadWriteSubTree);
			}
			if (registryKey == null)
			{
				throw new InvalidOperationException(string.Format("Can't create registry key by path: {0}", RegistryGateway.PathNormeRexDataCertificationCommon));
			}
			registryKey.SetValue("PCFingerPrint", PcFingerPrint.Get());
		}

		public static string LoadPcFingerPrint()
		{
			RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(RegistryGateway.PathNormeRexDataCertificationCommon);
			if (registryKey == null)
			{
				throw new InvalidOperationException(RegistryGateway.ErrorPcFingerPrintNotFound);
			}
			// Convert.ToString turns a missing value (null) into an empty string, so missing and
			// empty values both reach the same error.
			string text = Convert.ToString(registryKey.GetValue("PCFingerPrint"));
			if (string.IsNullOrEmpty(text))
			{
				throw new InvalidOperationException(RegistryGateway.ErrorPcFingerPrintNotFound);
			}
			return text;
		}

		public static bool IsPcFingerPrintPresent()
		{
			bool result;
			try
			{
				// LoadPcFingerPrint either returns a non-empty string or throws, so this is true
				// whenever no exception occurs; exceptions other than InvalidOperationException
				// propagate.
				result = (RegistryGateway.LoadPcFingerPrint() != null);
			}
			catch (InvalidOperationException)
			{
				result = false;
			}
			return result;
		}

		public static bool LoadHideCertificateFiles()
		{
			// Defaults to hiding: false is returned only when the key exists and its value
			// compares equal to "0"; a missing key or value keeps true.
			bool result = true;
			RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(RegistryGateway.PathNormeRexDataCertificationCommon);
			if (registryKey != null)
			{
				if (StringEqualityHelper.AreEqual(Convert.ToString(registryKey.GetValue("HideCertificateFiles")), "0"))
				{
					result = false;
				}
			}
			return result;
		}

		public static void RemovePcFingerPrint()
		{
			RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(RegistryGateway.PathNormeRexDataCertificationCommon, true);
			if (registryKey != null)
			{
				// DeleteValue without a throw flag raises ArgumentException if the value is
				// absent, though a missing key is ignored.
				registryKey.DeleteValue("PCFingerPrint");
			}
		}

		private const string PathNormeRexDataCertificationCommon = "Software\\NormeRex\\Common";

		private const string KeyTpmFingerPrint = "PCFingerPrint";

		private const string KeyHideCertificateFiles = "HideCertificateFiles";

		private const string ErrorPcFingerPrintNotFound = "The PC Finger Print could not be found. Please run the PC Finger Print generation tool to generate PC Finger Print (note this must be performed by the system-administrator).";

		private const string ValueYes = "0";
	}
}
