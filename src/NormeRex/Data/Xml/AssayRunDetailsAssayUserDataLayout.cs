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

		/// <summary>How the layout is held: as a stored layout, the default, or text.</summary>
		[XmlAttribute]
		public AssayRunDetailsAssayUserDataLayoutType Type { get; set; }

		/// <summary>Whether IsMultiple is written; true unless set otherwise, so IsMultiple is written as before.</summary>
		[XmlIgnore]
		public bool IsMultipleSpecified { get; set; } = true;

		/// <remarks/>
		[XmlAttribute]
		public string UsersLayoutId { get; set; }
	}
}
