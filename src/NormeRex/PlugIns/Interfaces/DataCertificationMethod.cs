using System.ComponentModel;

namespace NormeRex.PlugIns.Interfaces
{
	/// <summary>
	/// How a data file's certificate is produced; the Description texts are the display names.
	/// </summary>
	public enum DataCertificationMethod
	{
		[Description("NormeRex Desktop")]
		NormeRexDesktop,
		[Description("MD5 Hash Code (Nivo)")]
		Nivo,
		[Description("SHA256 Hash")]
		SHA256,
		// The Setup Wizard's methods (CertificationMethodStep and ImportFolderStep)
		None,
		Verified,
		Checksum,
		SinglePrint
	}
}
