using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// The XSLT export's options of a results export configuration (where its style sheet is found).
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class ResultsExportXsltOptions
	{
		/// <summary>Where the style sheet is found.</summary>
		public ResultsExportXsltOptionsXsltLocation XsltLocation { get; set; }

		/// <summary>The file name of the built-in style sheet (in the application's XSLT folder).</summary>
		public string PreconfiguredOptionXSLTFileName { get; set; }

		/// <summary>Extension of the transformed file, with its leading dot (".xml" when none is set).</summary>
		[XmlAttribute]
		public string XsltExtention { get; set; }

		/// <summary>The style sheet the user chose (for a custom location).</summary>
		public string XsltCustomLocation { get; set; }
	}

	/// <summary>Where an XSLT export's style sheet is found.</summary>
	[Serializable, XmlType(AnonymousType = true)]
	public enum ResultsExportXsltOptionsXsltLocation
	{
		/// <summary>A built-in style sheet, in the application's XSLT folder.</summary>
		XsltFolder,
		/// <summary>A style sheet the user chose.</summary>
		Custom,
		/// <summary>The style sheet stored with the protocol.</summary>
		ResultsExportXsltInProtocol,
		/// <summary>A custom style sheet stored with the export settings.</summary>
		ResultsExportXsltCustom,
		/// <remarks/>
		DllSaveAsXmlInTemp,
	}
}
