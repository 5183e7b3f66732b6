/*
 * Gives the raw import pipeline a new RawDataFile built from each import file and its context.
 */
using NormeRex.ImportMethods.Raw;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Direct
{
	internal class RawDataFileBuilder : IRawFileBuilder
	{
		public RawDataFileBase Build(IImportFile file, IImportContext context) => new RawDataFile(file, context);
	}
}
