using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[Serializable, XmlType(AnonymousType = true)]
	public enum assayMatrixType
	{
		/// <remarks/>
		Endpoint,

		/// <remarks/>
		Kinetics,

		/// <remarks/>
		Scan,

		/// <remarks/>
		Spectral,

		/// <remarks/>
		Field,

		/// <remarks/>
		ZFocusScan,
	}
}
