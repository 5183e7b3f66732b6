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

		/// <summary>Whether the legacy analysis plug-ins add warnings for unknown samples (001's AnalysisPlugInBase).</summary>
		[XmlAttribute]
		public bool IncludeUnknownSampleWarnings { get; set; }

		[XmlIgnore]
		public bool IncludeUnknownSampleWarningsSpecified { get; set; }
	}
}
