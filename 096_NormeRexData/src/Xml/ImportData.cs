using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// Where an import configuration finds its measurement file (the file's origin and path).
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class ImportData
	{
	}
}
