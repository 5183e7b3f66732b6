using System;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[Serializable]
	public enum InherentType
	{
		/// <remarks/>
		Unspecified,

		/// <remarks/>
		Calibrator,

		/// <remarks/>
		Blank,

		/// <remarks/>
		Control,

		/// <remarks/>
		Unknown,

		/// <remarks/>
		Normalizer,

		/// <remarks/>
		Sample,

		/// <remarks/>
		QCNegControl,

		/// <remarks/>
		QCBlankControl,

		/// <remarks/>
		Zero,

		/// <remarks/>
		NegativeControl,

		/// <remarks/>
		PositiveControl,
	}
}
