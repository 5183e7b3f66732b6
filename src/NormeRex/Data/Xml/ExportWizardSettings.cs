using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// The export wizard settings file (ews.config.xml): file naming, default encoding and the
	/// user-defined XSLT exports.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true), XmlRoot(Namespace = "", IsNullable = false)]
	public class ExportWizardSettings
	{
		/// <remarks/>
		[XmlArrayItem("Export", IsNullable = false)]
		public ExportWizardSettingsExport[] CustomExports { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public bool AppendNumberToFilename { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public string DefaultEncoding { get; set; }
	}
}
