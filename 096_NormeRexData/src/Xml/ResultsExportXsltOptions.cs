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
	}
}
