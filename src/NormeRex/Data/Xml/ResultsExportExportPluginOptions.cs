using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// The export plug-in's options of a results export configuration (where the plug-in is found, its settings).
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class ResultsExportExportPluginOptions
	{
		/// <summary>Where the plug-in is found.</summary>
		public ResultsExportExportPluginOptionsExportPluginLocation ExportPluginLocation { get; set; }

		/// <summary>The plug-in the user chose (for a custom location).</summary>
		public string ExportPluginCustomLocation { get; set; }

		/// <summary>The plug-in's own settings document, handed to it at export.</summary>
		public System.Xml.XmlElement Settings { get; set; }
	}

	/// <summary>Where an export plug-in is found.</summary>
	[Serializable, XmlType(AnonymousType = true)]
	public enum ResultsExportExportPluginOptionsExportPluginLocation
	{
		/// <summary>The plug-in stored with the protocol.</summary>
		ExportPluginInProtocol,
		/// <summary>A plug-in the user chose.</summary>
		Custom,
	}
}
