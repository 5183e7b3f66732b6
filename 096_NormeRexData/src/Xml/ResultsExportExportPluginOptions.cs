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
	}
}
