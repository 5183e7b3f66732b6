/*
 * Plug-in entry point that accepts XML exports whose version has major number 4, reports their
 * supported measurements, and imports them. CheckCompatibility runs a validator that deserializes
 * the file and checks the version. Import calls CheckCompatibility first, then deserializes the
 * file again and lets KaleidoImporter produce the data, container ids, measurements and metadata.
 * Other failures are returned as a CustomImportResult holding the message, but
 * MeasurementsIncompatibleException escapes from both methods.
 */
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Pmc;
using NormeRex.ImportMethods.Custom.Kaleido40.Model;
using NormeRex.PlugIns.ImportMethod;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.ImportMethods.Custom.Kaleido40
{
	public class Kaleido40 : IImportMethodCustom
	{
		public string Name => "Kaleido40";
		
		public bool CheckCompatibility(IImportFile file, IImportContext context)
		{
			try
			{
				return GetValidator().Validate(file, context);
			}
			catch (MeasurementsIncompatibleException)
			{
				// Rethrown so the caller sees the incompatibility. Any other exception, such as
				// malformed XML, counts as not compatible.
				throw;
			}
			catch (Exception)
			{
				return false;
			}
		}
		
		public ICustomImportResult Import(IImportFile file, IImportContext context)
		{
			if (!CheckCompatibility(file, context)) {
				return new CustomImportResult("The import method is not compatible with the measurements.");
			}
			try {
				var metaData = file.GetDefaultMetaData();
				return DoImport(file, metaData);
			} catch (Exception ex) {
				return new CustomImportResult(ex.Message);
			}
		}

		private CompatibilityValidator GetValidator()
		{
			return new CompatibilityValidator(Name, new ContentValidator(Validate), false, new[] { ".xml" });
		}

		private ContentValidationResult Validate(IImportFile file, IImportContext importContext)
		{
			var export = ModelSerializer.DeserializeStream<export>(file.OpenRead(), true);
			if (export == null) {
				return ContentValidationResult.Failed();
			}
			if (!IsVersionCompatible(export)) {
				return ContentValidationResult.Failed();
			}
			return ContentValidationResult.Success(DetermineMeasurements(export));
		}

		private bool IsVersionCompatible(export model)
		{
			// A missing or unparsable version becomes 0.0 and fails. For example, "4.1" passes and
			// "3.9" fails.
			var version = Version.TryParse(model.version, out Version v) ? v : new Version();
			return version.Major == 4;
		}

		private SupportedMeasurements DetermineMeasurements(export model)
		{
			return new KaleidoImporter(model).Measurements;
		}

		private CustomImportResult DoImport(IImportFile file, IEnumerable<MetaData> defaultMeta)
		{
			var exportModel = ModelSerializer.DeserializeStream<export>(file.OpenRead(), true);
			if (exportModel == null) {
				return new CustomImportResult("Unsupported file structure.");
			}
			var importer = new KaleidoImporter(exportModel);
			var data = importer.GetData();
			var ids = importer.GetContainerIDs();
			// Default metadata comes first, and Union drops later entries equal to earlier ones.
			return new CustomImportResult(
				defaultMeta.Union(importer.GetMeta()).ToArray(),
				file.GetRaw(),
				data,
				ids,
				importer.Measurements,
				Name,
				null
			);
		}
	}
}
