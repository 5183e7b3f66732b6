using System.Collections.Generic;

namespace NormeRex.PlugIns.Interfaces
{

	/// <summary>
	/// This interface is used to pass script extension dictionary to the assay results viewer.
	/// </summary>
	public interface IAnalysisExtensions
	{
		/// <summary>
		/// Script extension dictionary
		/// </summary>
		/// A dictionary, with keys=column names, values=Json extension information.
		/// <remarks>
		/// ScriptExtension is a JSON element with following properties defined: 
		/// - label, 
		/// - type, 
		/// - nullbale (true or false), 
		/// - default (defualt value for corresponding column, valid only when type="default".
		///
		/// example:
		/// {
		///		"label": "Test Extension",
		///		"type": "default",
		///		"nullable": true,
		///		"default": "test"
		/// }
		///
		/// </remarks>
		Dictionary<string, string> Extensions { get; }

	}
}
