using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>The kind of an assay section.</summary>
	[Serializable, XmlType(AnonymousType = true)]
	public enum assaySectionID
	{
		/// <summary>The protocol's parameters (scalar values expressions read by name).</summary>
		Parameter,
	}
}
