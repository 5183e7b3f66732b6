using System;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// The kind of a file in the list of most recently used files.
	/// </summary>
	[SerializableAttribute()]
	public enum FileType
	{
		/// <summary>An assay protocol (".assay-protocol").</summary>
		Protocol,
		/// <summary>Assay results (".assay-results").</summary>
		Result,
		/// <summary>An assay protocol (".assay-protocol").</summary>
		AssayProtocol,
		/// <summary>Any other assay document.</summary>
		AssayDocument,
		/// <remarks/>
		project,
		/// <remarks/>
		protocol,
		/// <remarks/>
		data,
	}
}
