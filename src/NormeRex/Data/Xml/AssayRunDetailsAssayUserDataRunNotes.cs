using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>The notes the user wrote for a run (shown in its report).</summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class AssayRunDetailsAssayUserDataRunNotes
	{
		public string Notes { get; set; }
	}
}
