using System;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// How the quality control observations are arranged in the report.
	/// </summary>
	[SerializableAttribute()]
	public enum ObservationsArrangement
	{
		/// <summary>The observations follow one another.</summary>
		Compact,
		/// <summary>Each observation on a page (sheet) of its own.</summary>
		OneObservationPerPage,
	}
}
