using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// A protocol's import configuration: the method its measurement files are imported with and,
	/// for a script import, the script's file.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true), XmlRoot(Namespace = "", IsNullable = false)]
	public class Import
	{
		/// <remarks/>
		public ImportMethod Method { get; set; }

		/// <summary>The import script's file, a path within the protocol package for a script import.</summary>
		public string ScriptFilePath { get; set; }

		/// <summary>The description of the import method the files were imported with.</summary>
		public string Description { get; set; }

		/// <summary>The implementation (the import method's own name) the files were imported with.</summary>
		public string Implementation { get; set; }

		/// <remarks/>
		public CellsReferences CellsReferences { get; set; }

		/// <remarks/>
		public ImportParseSettings ParseSettings { get; set; }

		/// <remarks/>
		public ImportMeta[] CellsMeta { get; set; }

		/// <summary>Where the measurement file to import is found; null when the configuration names none.</summary>
		public ImportData Data { get; set; }

		/// <summary>The single cells reference of an older protocol (the file's name and the range), or a direct
		/// list import's settings in their compact form (split|columns|join|skipRows); null when not given.</summary>
		public string CellsReference { get; set; }

		/// <summary>A direct list import's settings; null when not given.</summary>
		public ImportListParseSettings ListParseSettings { get; set; }
	}
}
