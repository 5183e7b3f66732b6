using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace NormeRex.Desktop.Native
{
	/// <summary>
	/// Registry functions in the form of advapi32's (handles, result codes, the 32-bit and 64-bit views), worked by
	/// the managed registry, so that they work where advapi32 does not stand (under Mono the registry is kept on disk).
	/// </summary>
	public static class Registry
	{
		private const uint Success = 0;
		private const uint FileNotFound = 2;
		private const uint MoreData = 234;

		private static readonly Dictionary<int, RegistryKey> keys = new Dictionary<int, RegistryKey>();
		private static int lastKey;

		public static uint RegOpenKeyEx(UIntPtr hKey, string subKey, int ulOptions, int samDesired, ref int phkResult)
		{
			using (RegistryKey hive = OpenHive(hKey, (RegSAM) samDesired))
			{
				RegistryKey key = hive.OpenSubKey(subKey, ((RegSAM) samDesired & RegSAM.Write) == RegSAM.Write);
				if (key == null)
					return FileNotFound;

				phkResult = Add(key);
				return Success;
			}
		}

		public static int RegCloseKey(int hKey)
		{
			lock (keys)
			{
				if (!keys.TryGetValue(hKey, out RegistryKey key))
					return (int) FileNotFound;

				keys.Remove(hKey);
				key.Dispose();
				return (int) Success;
			}
		}

		public static int RegQueryValueEx(int hKey, string lpValueName, int lpReserved, ref RegistryValueKind lpType, byte[] lpData, ref uint lpcbData)
		{
			RegistryKey key = Get(hKey);
			object value = key?.GetValue(lpValueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
			if (value == null)
				return (int) FileNotFound;

			lpType = key.GetValueKind(lpValueName);
			byte[] data = ToBytes(value, lpType);
			bool fits = lpData != null && lpData.Length >= data.Length;
			if (fits)
				Array.Copy(data, lpData, data.Length);
			lpcbData = (uint) data.Length;
			return (int) (fits ? Success : MoreData);
		}

		public static uint RegSetValueExW(int hKey, string lpValueName, int reserved, RegistryValueKind dwType, IntPtr lpData, int cbData)
		{
			RegistryKey key = Get(hKey);
			if (key == null)
				return FileNotFound;

			key.SetValue(lpValueName ?? string.Empty, FromPointer(lpData, cbData, dwType), dwType);
			return Success;
		}

		public static int RegCreateKeyEx(UIntPtr hKey, string lpSubKey, int reserved, string lpClass, RegOption dwOptions, RegSAM samDesired, ref IntPtr lpSecurityAttributes, ref int phkResult, ref RegResult lpdwDisposition)
		{
			using (RegistryKey hive = OpenHive(hKey, samDesired))
			{
				using (RegistryKey existing = hive.OpenSubKey(lpSubKey))
					lpdwDisposition = existing == null ? RegResult.CreatedNewKey : RegResult.OpenedExistingKey;

				phkResult = Add(hive.CreateSubKey(lpSubKey));
				return (int) Success;
			}
		}

		private static RegistryKey OpenHive(UIntPtr hKey, RegSAM sam)
		{
			RegistryHive hive = hKey == RegHive.HKEY_CURRENT_USER ? RegistryHive.CurrentUser
				: hKey == RegHive.HKEY_CLASSES_ROOT ? RegistryHive.ClassesRoot : RegistryHive.LocalMachine;
			RegistryView view = (sam & RegSAM.Wow64_32Key) != 0 ? RegistryView.Registry32
				: (sam & RegSAM.Wow64_64Key) != 0 ? RegistryView.Registry64 : RegistryView.Default;
			return RegistryKey.OpenBaseKey(hive, view);
		}

		private static int Add(RegistryKey key)
		{
			lock (keys)
			{
				keys[++lastKey] = key;
				return lastKey;
			}
		}

		private static RegistryKey Get(int hKey)
		{
			lock (keys)
				return keys.TryGetValue(hKey, out RegistryKey key) ? key : null;
		}

		private static byte[] ToBytes(object value, RegistryValueKind kind)
		{
			switch (kind)
			{
				case RegistryValueKind.DWord:
					return BitConverter.GetBytes(Convert.ToInt32(value));
				case RegistryValueKind.QWord:
					return BitConverter.GetBytes(Convert.ToInt64(value));
				case RegistryValueKind.MultiString:
					return Encoding.Unicode.GetBytes(string.Concat(((string[]) value).Select(s => s + "\0")) + "\0");
				case RegistryValueKind.String:
				case RegistryValueKind.ExpandString:
					return Encoding.Unicode.GetBytes(value + "\0");
				default:
					return value as byte[] ?? new byte[0];
			}
		}

		private static object FromPointer(IntPtr data, int size, RegistryValueKind kind)
		{
			switch (kind)
			{
				case RegistryValueKind.DWord:
					return Marshal.ReadInt32(data);
				case RegistryValueKind.QWord:
					return Marshal.ReadInt64(data);
				case RegistryValueKind.String:
				case RegistryValueKind.ExpandString:
					return data == IntPtr.Zero ? string.Empty : Marshal.PtrToStringUni(data, size / 2).TrimEnd('\0');
				default:
					byte[] bytes = new byte[size];
					if (size > 0)
						Marshal.Copy(data, bytes, 0, size);
					return bytes;
			}
		}
	}
}
