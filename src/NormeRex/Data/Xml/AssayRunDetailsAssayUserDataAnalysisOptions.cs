using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[Serializable, XmlType(AnonymousType = true)]
	public class AssayRunDetailsAssayUserDataAnalysisOptions
	{
		/// <summary>Whether the measurement file was imported as a certified file.</summary>
		[XmlAttribute]
		public bool IsImportFileCertified { get; set; }

		/// <remarks/>
		[XmlIgnore]
		public bool IsImportFileCertifiedSpecified { get; set; }

		/// <summary>Whether the legacy analysis plug-ins add warnings for unknown samples (AnalysisPlugInBase).</summary>
		[XmlAttribute]
		public bool IncludeUnknownSampleWarnings { get; set; }

		[XmlIgnore]
		public bool IncludeUnknownSampleWarningsSpecified { get; set; }

		/// <summary>Whether enhanced security was on when the run was made.</summary>
		[XmlAttribute]
		public bool IsEnhancedSecurityEnabled { get; set; }

		[XmlIgnore]
		public bool IsEnhancedSecurityEnabledSpecified { get; set; }

		/// <summary>Whether importing a measurement required a certified file when the run was made.</summary>
		[XmlAttribute]
		public bool IsImportRequiredCertificate { get; set; }

		[XmlIgnore]
		public bool IsImportRequiredCertificateSpecified { get; set; }
	}
}
