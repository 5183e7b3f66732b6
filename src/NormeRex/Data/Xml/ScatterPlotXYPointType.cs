using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[Serializable, XmlType(Namespace = "http://www.normerex.com/matrixtransformanalysis")]
	public enum ScatterPlotXYPointType
	{
		/// <remarks/>
		Average,

		/// <remarks/>
		Individual,
	}
}
