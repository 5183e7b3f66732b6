/*
 * Groups three Word protection values: a specified flag, a ReportProtectWord setting and a
 * password string.
 */
namespace ReportExport
{
	using NormeRex.Data.Xml;
	using System;

	class ProtectionOptions
	{
	#region WordProtectionSettings Properties

		internal bool ProtectSpecified { get; set; }

		internal ReportProtectWord Protect { get; set; }

		internal String ProtectionPassword { get; set; }
	#endregion
	}
}
