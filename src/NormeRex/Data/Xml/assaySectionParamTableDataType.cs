using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[Serializable, XmlType(AnonymousType = true)]
	public enum assaySectionParamTableDataType
	{
		/// <remarks/>
		StandardConcs,

		/// <remarks/>
		Dose,

		/// <remarks/>
		DilutionFactors,

		/// <remarks/>
		RelativeDoseDilution,

		/// <remarks/>
		RecoveryFactors,

		/// <remarks/>
		ResultContribution,

		/// <remarks/>
		Static,

		/// <remarks>A dose table whose series editor offers the dose replicate options (SeriesTableEditor).</remarks>
		DoseReplicateSampleTableData,

		/// <remarks>A table whose values follow the plate's shape, one per position (AssayProtocolDataHub).</remarks>
		PlateShapeEnabled,
	}
}
