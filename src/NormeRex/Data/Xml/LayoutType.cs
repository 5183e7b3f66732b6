using System;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[Serializable]
	public enum LayoutType
	{
		/// <remarks/>
		Plate,

		/// <remarks/>
		Slide,

		/// <remarks/>
		Rack,
	}
}
