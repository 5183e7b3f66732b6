/*
 * Writes imported list data into the transform parameter entry of the target through the data hub.
 * It throws on a null result or a null ListData before anything is logged or written.
 */
using NormeRex.Common;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.PlugIns.ImportMethod;

namespace ImportWizard
{
	internal class ListDataSaveHandler : ImportResultStorageBase<ParamEntryImportTarget>
	{
		public ListDataSaveHandler(AssayProtocolDataHub dataHub, PackageContent package, ParamEntryImportTarget target)
			: base(dataHub, package, target)
		{
		}

		public override void Save(IImportResult importResult, MetaDataData[] certificationMetaData = null)
		{
			if (importResult == null)
			{
				throw new System.ArgumentNullException(nameof(importResult));
			}

			if (importResult.ListData == null)
			{
				throw new System.ArgumentException("ListData was expected.");
			}

			// The result object is put into the log text through its ToString.
			Logger.Debug($"Applying imported data for {Target.ImportTargetName} section, data {importResult}:...");
			DataHub.WriteTransformParameterData(Target.Entry, importResult.ListData);
		}
	}
}
