/*
 * Stores imported values as the expression of one expression-by-sample-group transform, then
 * writes the matrix transform config back into the config file. Save finds the settings by index
 * and builds an EBSGSerializer from the current layout, container count and settings types. It
 * sizes the imported list to the serializer's sample-name count and serializes it into
 * settings.Expression. Settings is reached through an `as` cast, so it is a reference inside
 * transformAnalysis, and that same edited instance is what ReplaceMtaConfig writes out.
 */
using System.Linq;
using NormeRex.Common;
using NormeRex.Data.Helpers;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.PlugIns.ImportMethod;

namespace ImportWizard
{
	internal class MatrixTransformSaveHandler : SelectableImportStorageBase<IndexedImportTarget>
	{
		public MatrixTransformSaveHandler(AssayProtocolDataHub dataHub, PackageContent package,
			IndexedImportTarget target)
			: base(dataHub, package, target)
		{
		}

		private LayoutManager Layout => DataHub.Layout;

		/// <summary>
		/// GetMTAConfig is called on every access; Save reads it once into a local so the edit and
		/// the replace act on one instance.
		/// </summary>
		private MatrixTransformAnalysis MatrixTransform => DataHub.GetMTAConfig();

		private MatrixTransformAnalysisTransformsTransformSettingsExpressionBySampleGroup Settings(MatrixTransformAnalysis analysis)
		{
			// Target.Index counts only the expression-by-sample-group transforms, not all items; any
			// missing level or a settings type mismatch yields null.
			return analysis?.Transforms
				?.Transform?.Where(t => t.ClassName == ClassName.ExpressionBySampleGroup)
				.ElementAtOrDefault(Target.Index)?.Settings?.Item as MatrixTransformAnalysisTransformsTransformSettingsExpressionBySampleGroup;
		}

		private EBSGSerializer MakeEBSGSerializer(MatrixTransformAnalysisTransformsTransformSettingsExpressionBySampleGroup settings)
		{
			return new EBSGSerializer(Layout.CurrentLayout, Layout.ContainerCount, settings.Types);
		}

		public override void Save(IImportResult importResult, MetaDataData[] certificationMetaData = null)
		{
			if (importResult == null)
			{
				throw new System.ArgumentNullException(nameof(importResult));
			}

			var transformAnalysis = MatrixTransform;
			var settings = Settings(transformAnalysis);
			// A missing target is logged and skipped without throwing, so neither the config nor
			// the file is changed.
			if (settings == null)
			{
				Logger.Error($"Import target was not found at {Target.Index}.");
				return;
			}

			var ebsgSerializer = MakeEBSGSerializer(settings);
			var valuePerSampleGroup = FixImportData(importResult, ebsgSerializer);

			settings.Expression = ebsgSerializer.Serialize(valuePerSampleGroup);

			Logger.Debug("Applying imported data for " + Target.ImportTargetName + " section.");

			var updatedConfigXml = MatrixTransformXmlHelper.ReplaceMtaConfig(DataHub.ConfigXml, transformAnalysis);
			DataHub.SaveUpdatedConfigFile(updatedConfigXml, true);
		}

		private string[] FixImportData(IImportResult importResult, EBSGSerializer ebsgSerializer)
		{
			var importedArray = importResult.ListData.ToArray();

			// The array is sized to one entry per sample name, which is the shape Serialize
			// receives as valuePerSampleGroup.
			return importedArray.ExecuteSmartDataResize("x", ebsgSerializer.SampleNames.Count);
		}
	}
}
