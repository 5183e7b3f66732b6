using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[Serializable, XmlType(AnonymousType = true)]
	public enum assayPluginImport
	{
		/// <summary>Placeholder: no caller names a value of this attribute yet, and XmlSerializer needs an enum to have at least one member.</summary>
		Default,
	}
}
