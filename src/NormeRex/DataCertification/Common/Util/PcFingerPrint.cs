using System;
using System.IO;
using System.Management;

namespace NormeRex.DataCertification.Common.Util
{
	/// <summary>
	/// The PC Finger Print: the model and serial number of the computer, read through WMI.
	/// </summary>
	public static class PcFingerPrint
	{
		public static string Get()
		{
			try
			{
				return ReadFirst("Win32_ComputerSystem", "Model") + ReadFirst("Win32_BIOS", "SerialNumber");
			}
			catch (NotImplementedException)
			{
				// Mono has no WMI: the same SMBIOS model and serial number are read from /sys/class/dmi/id; where the
				// machine shows none (virtual machines, containers), its system machine id, else its name.
				var fingerPrint = ReadText("/sys/class/dmi/id/product_name") + ReadText("/sys/class/dmi/id/product_serial");
				if (fingerPrint.Length == 0)
					fingerPrint = ReadText("/etc/machine-id");
				return fingerPrint.Length > 0 ? fingerPrint : Environment.MachineName;
			}
		}

		private static string ReadText(string path)
		{
			try
			{
				return File.Exists(path) ? File.ReadAllText(path).Trim() : string.Empty;
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				return string.Empty;
			}
		}

		private static string ReadFirst(string wmiClass, string property)
		{
			using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT " + property + " FROM " + wmiClass))
			{
				foreach (ManagementBaseObject managementObject in searcher.Get())
				{
					return System.Convert.ToString(managementObject[property]).Trim();
				}
			}
			return string.Empty;
		}
	}
}
