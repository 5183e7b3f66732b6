/*
 * Immutable outcome of a custom import: either success with data and measurements, or failure with
 * a message. ToImportResult turns it into the generic ImportResult<double> form, matches the plex
 * setting to the caller's context and records the file name of the implementation assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods
{
	/// <summary>
	/// Represents the result of executing a custom import method.
	/// </summary>
	[Serializable]
	public class CustomImportResult
	{
		protected CustomImportResult(
			bool success,
			IEnumerable<MetaData> metaData,
			string rawData,
			Containers<double> importedData,
			FieldContainers fieldData,
			string[] containerIDs,
			SupportedMeasurements measurements,
			string importedMethodDescription,
			string errorMessage)
		{
			Success = success;
			// Snapshots the sequence into a list; a null sequence stays null, as it does in the
			// failure constructor.
			MetaData = metaData?.ToList();
			RawData = rawData;
			ImportedData = importedData;
			ContainerIDs = containerIDs;
			Measurements = measurements;
			ImportedMethodDescription = importedMethodDescription;
			ErrorMessage = errorMessage;
			ImportedFieldData = fieldData;
		}

		/// <summary>
		/// Success without field data; ErrorMessage becomes an empty string rather than null.
		/// </summary>
		public CustomImportResult(
			IEnumerable<MetaData> metaData,
			string rawData,
			Containers<double> importedData,
			string[] containerIDs,
			SupportedMeasurements measurements,
			string importedMethodDescription) :
				this(true, metaData, rawData, importedData, null, containerIDs, measurements, importedMethodDescription,
				string.Empty)
		{
		}

		public CustomImportResult(
			IEnumerable<MetaData> metaData,
			string rawData,
			Containers<double> importedData,
			FieldContainers fieldData,
			string[] containerIDs,
			SupportedMeasurements measurements,
			string importedMethodDescription) :
			this(true, metaData, rawData, importedData, fieldData, containerIDs, measurements, importedMethodDescription,
				string.Empty)
		{
		}

		/// <summary>
		/// Failure: Success is false and every data member is null, so callers read only
		/// ErrorMessage.
		/// </summary>
		public CustomImportResult(string errorMessage) :
			this(false, null, null, null, null, null, null, null, errorMessage)
		{
		}

		public bool Success { get; }

		public IEnumerable<MetaData> MetaData { get; }

		public string RawData { get; }

		public Containers<double> ImportedData { get; }

		public FieldContainers ImportedFieldData { get; }

		public string[] ContainerIDs { get; }

		public SupportedMeasurements Measurements { get; }

		public string ImportedMethodDescription { get; }

		public string ErrorMessage { get; }

		/// <summary>
		/// Converts this custom import result to an import result.
		/// </summary>
		/// <param name="implementationAssemblyPath">Path of the implementation assembly.</param>
		/// <returns></returns>
		public ImportResult<double> ToImportResult(ImportContext context, string implementationAssemblyPath = null)
		{
			if (!Success)
			{
				// A failure keeps only its message and is tagged as a custom import method.
				return new ImportResult<double>(ErrorMessage, ImportMethod.Custom);
			}

			var measurements = Measurements;
			// With no context, or no measurements in the context, the result's own measurements
			// pass through unchanged.
			if(context?.Measurements != null)
			{
				// The usePlexContainers value could have be overwritten by import. The measurements must match
				if(context.Measurements.UsePlexContainers != Measurements.UsePlexContainers)
				{
					// Rebuilds the measurements with the same matrices, size and rack flag but
					// with the plex setting from the context; when the flags already match, the
					// original object is reused.
					measurements = new SupportedMeasurements(Measurements.GetAllMatrices(),
							Measurements.Width, Measurements.Height, context.Measurements.UsePlexContainers,
							Measurements.IsRack);
				}
			}

			// File.Exists is false for null or missing paths, so the file name is kept only for an
			// assembly that exists and is empty otherwise.
			var implementationAssemblyFileName = File.Exists(implementationAssemblyPath)
				? Path.GetFileName(implementationAssemblyPath)
				: string.Empty;
			return new ImportResult<double>(
			MetaData, RawData, ImportedData, ImportedFieldData, ContainerIDs, measurements, ImportedMethodDescription,
			implementationAssemblyFileName);
		}
	}
}
