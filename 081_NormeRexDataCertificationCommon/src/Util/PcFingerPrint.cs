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
			return ReadFirst("Win32_ComputerSystem", "Model") + ReadFirst("Win32_BIOS", "SerialNumber");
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
