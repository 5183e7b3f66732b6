using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// The layout of a run: either as text (Data) or as a stored <see cref="UserLayoutType"/>.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class AssayRunDetailsAssayUserDataLayout
	{
		/// <remarks/>
		public UserLayoutType UserLayout { get; set; }

		/// <summary>The layout as text: "TypeId,Group" pairs; with several plates, each plate in [ ].</summary>
		public string Data { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public bool IsMultiple { get; set; }
	}
}
