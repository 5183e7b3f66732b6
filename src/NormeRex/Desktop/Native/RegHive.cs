using System;

namespace NormeRex.Desktop.Native
{
	/// <summary>
	/// Handles of the predefined registry hives.
	/// </summary>
	public static class RegHive
	{
		public static readonly UIntPtr HKEY_CLASSES_ROOT = new UIntPtr(0x80000000u);
		public static readonly UIntPtr HKEY_CURRENT_USER = new UIntPtr(0x80000001u);
		public static readonly UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);
	}
}
