using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// Where an import configuration finds its measurement file (the file's origin and path).
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class ImportData
	{
		/// <summary>How the file is found from the path.</summary>
		[XmlAttribute]
		public ImportDataOrigin Origin { get; set; }

		/// <summary>The file's full path, the folder whose newest file is taken, or the naming pattern (with macros).</summary>
		[XmlAttribute]
		public string Path { get; set; }
	}

	/// <summary>How an import configuration's measurement file is found.</summary>
	[Serializable, XmlType(AnonymousType = true)]
	public enum ImportDataOrigin
	{
		/// <summary>The file's full path.</summary>
		FullPath,
		/// <summary>The newest file in the folder.</summary>
		FileName,
		/// <summary>The path the naming pattern gives, its macros resolved.</summary>
		NamingPattern,
		/// <summary>The file the user selects when the import runs.</summary>
		DialogSelected,
	}
}
