namespace NormeRex.Packages
{
	using System;

	/// <summary>
	/// Holder of the exception the package manager's debug logs carry; never assigned, so it
	/// stays null.
	/// </summary>
	internal sealed class ExceptionHolder
	{
		internal static Exception Error;
	}
}
