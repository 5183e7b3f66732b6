using System.Collections.Generic;

namespace NormeRex.ImportMethods
{
	public interface IDynamicMacroProvider
	{
		/// <summary>
		/// Supplies the metadata entries exposed to report macros.
		/// </summary>
		IEnumerable<MetaData> GetMetaData();
	}
}
