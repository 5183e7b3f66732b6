using System;

namespace NormeRex.Desktop.Native
{
	/// <summary>
	/// Access rights of a registry key (REGSAM), with the flags that choose the 32-bit or 64-bit view.
	/// </summary>
	[Flags]
	public enum RegSAM
	{
		QueryValue = 0x0001,
		Wow64_64Key = 0x0100,
		Wow64_32Key = 0x0200,
		Write = 0x20006,
	}
}
