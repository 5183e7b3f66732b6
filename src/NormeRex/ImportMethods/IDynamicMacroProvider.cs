/*
 * Declares a source that supplies a sequence of MetaData entries.
 */
using System.Collections.Generic;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods
{
	public interface IDynamicMacroProvider
	{
		IEnumerable<MetaData> GetMetaData();
	}
}
