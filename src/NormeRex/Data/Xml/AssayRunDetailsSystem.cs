using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// When the run details were written and the decimal separator their numbers were written with.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class AssayRunDetailsSystem
	{
		/// <summary>The date, dd/MM/yyyy.</summary>
		[XmlAttribute]
		public string Date { get; set; }

		/// <summary>The time, HH:mm.</summary>
		[XmlAttribute]
		public string Time { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public string DecimalSeparator { get; set; }

		/// <summary>The folder the run's relative file paths start from (the legacy plug-ins' run details, as the legacy software's Calculator (unbuilt/MantaNetPla/Calculator.cs) writes them).</summary>
		[XmlAttribute]
		public string Root { get; set; }

		/// <summary>The folder of the legacy software's protocols (.apr) a plug-in runs (Lorlemex).</summary>
		[XmlAttribute]
		public string AprFolder { get; set; }
	}
}
