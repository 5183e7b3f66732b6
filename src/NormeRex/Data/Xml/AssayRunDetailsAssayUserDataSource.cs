using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// One source of the run's protocol tweaks, kept with the run's user data.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class AssayRunDetailsAssayUserDataSource
	{
		/// <remarks>The tweak combo's id.</remarks>
		[XmlAttribute]
		public string Name { get; set; }

		/// <remarks>The option chosen in the combo.</remarks>
		[XmlAttribute]
		public string Value { get; set; }
	}
}
