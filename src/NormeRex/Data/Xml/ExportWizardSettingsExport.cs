using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// A user-defined export: an XSLT file in the XSLT folder, the extension of the file it writes
	/// and the description the export wizard shows.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class ExportWizardSettingsExport
	{
		/// <remarks/>
		[XmlAttribute]
		public string Description { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public string XSLTFileName { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public string FileExtension { get; set; }
	}
}
