using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace NormeRex.Desktop.Native
{
	/// <summary>
	/// Registry functions of advapi32, with the 32-bit and 64-bit views the managed API does not open.
	/// </summary>
	public static class Registry
	{
		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegOpenKeyExW", SetLastError = true)]
		public static extern uint RegOpenKeyEx(UIntPtr hKey, string subKey, int ulOptions, int samDesired, ref int phkResult);

		[DllImport("advapi32.dll", SetLastError = true)]
		public static extern int RegCloseKey(int hKey);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegQueryValueExW", SetLastError = true)]
		public static extern int RegQueryValueEx(int hKey, string lpValueName, int lpReserved, ref RegistryValueKind lpType, byte[] lpData, ref uint lpcbData);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern uint RegSetValueExW(int hKey, string lpValueName, int reserved, RegistryValueKind dwType, IntPtr lpData, int cbData);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegCreateKeyExW", SetLastError = true)]
		public static extern int RegCreateKeyEx(UIntPtr hKey, string lpSubKey, int reserved, string lpClass, RegOption dwOptions, RegSAM samDesired, ref IntPtr lpSecurityAttributes, ref int phkResult, ref RegResult lpdwDisposition);
	}
}
