using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[Serializable, XmlType(AnonymousType = true)]
	public class AssayRunDetailsAssayUserDataContainer
	{
		/// <remarks>The container's name, shown where the analysis names its containers.</remarks>
		[XmlAttribute]
		public string Name { get; set; }
	}
}
