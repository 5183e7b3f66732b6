/*
 * Immutable outcome of a custom import plug-in: either a success with data, metadata, container
 * IDs and measurements, or a failure with only a message. The public data constructor chains to
 * the protected full one with success true and an empty error message. ImportResult's wrapping
 * constructor later reads these fields.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	using System.Linq;

	using NormeRex.Data;
	using NormeRex.Data.Pmc;
	using NormeRex.Data.Xml;

	[System.Serializable]
	public class CustomImportResult : ICustomImportResult
	{
		protected CustomImportResult(bool success, MetaData[] metaData, string rawData,
			Containers<double> importedData, FieldContainers fieldData, string[] containerIDs, SupportedMeasurements measurements, string importedMethodDescription, string errorMessage)
		{
			this.Success = success;
			// Takes a new copy of the metadata array so later changes to the caller's array do not
			// reach this result, and turns null into an empty array.
			this.MetaData = metaData != null
				? metaData.ToArray()
				: new MetaData[0];
			this.RawData = rawData;
			this.ImportedData = importedData;
			this.ContainerIDs = containerIDs;
			this.Measurements = measurements;
			this.ImportedMethodDescription = importedMethodDescription;
			this.ErrorMessage = errorMessage;
			this.ImportedFieldData = fieldData;
		}

		public CustomImportResult(MetaData[] metaData, string rawData, Containers<double> importedData, string[] containerIDs, SupportedMeasurements measurements, string importedMethodDescription, FieldContainers fieldData = null)
			: this(true, metaData, rawData, importedData, fieldData, containerIDs, measurements, importedMethodDescription, string.Empty)
		{
		}

		/// <summary>
		/// Does not chain, so every data property keeps its default and MetaData is null here
		/// rather than empty.
		/// </summary>
		public CustomImportResult(string errorMessage)
		{
			this.Success = false;
			this.ErrorMessage = errorMessage;
		}

		public bool Success { get; }

		public MetaData[] MetaData { get; }

		public string RawData { get; }

		public Containers<double> ImportedData { get; }

		public FieldContainers ImportedFieldData { get; }

		public string[] ContainerIDs { get; }

		public SupportedMeasurements Measurements { get; }

		public string ImportedMethodDescription { get; }

		public string ErrorMessage { get; }

		public IIntegrityValidationResult IntegrityValidationResult { get; set; }
	}
}
