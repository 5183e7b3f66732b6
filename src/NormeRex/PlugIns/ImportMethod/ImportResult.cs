/*
 * Mutable, serializable import outcome, with constructors for a fresh success, a wrapped custom
 * plug-in result, a copy of another result, and a failure. The failure classes in this folder
 * derive from it and only choose the message and the method. They pass a plain string, which
 * reaches the RichTextMessage parameter through an implicit conversion. Every path that copies
 * metadata makes a new array and turns null into an empty one. Other array and object properties
 * are shared by reference.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	using System.Linq;

	using NormeRex.Data;
	using NormeRex.Data.Import;
	using NormeRex.Data.Pmc;
	using NormeRex.Data.Xml;

	[System.Serializable]
	public class ImportResult : IImportResult
	{
		/// <summary>
		/// Success with only the method and type set, so the data properties stay null until their
		/// setters are called.
		/// </summary>
		public ImportResult(ImportMethod method, DataType type)
		{
			this.Success = true;
			this.ImportedMethod = method;
			this.ImportedType = type;
		}

		/// <summary>
		/// The chained constructor sets Success to true and the type to Measurements. The
		/// measurements come from the caller rather than from importResult, and implementation
		/// becomes ImportedMethodImplementation.
		/// </summary>
		public ImportResult(ICustomImportResult importResult, SupportedMeasurements measurements, string implementation) : this(ImportMethod.Custom, DataType.Measurements)
		{
			this.ImportedData = importResult.ImportedData;
			this.ImportedFieldData = importResult.ImportedFieldData;
			this.Measurements = measurements;
			this.ContainerIDs = importResult.ContainerIDs;
			this.MetaData = importResult.MetaData != null
				? importResult.MetaData.ToArray()
				: new MetaData[0];
			this.RawData = importResult.RawData;
			this.IntegrityValidationResult = importResult.IntegrityValidationResult;
			this.ImportedMethodDescription = importResult.ImportedMethodDescription;
			this.ImportedMethodImplementation = implementation;
		}

		/// <summary>
		/// Copies every IImportResult property, so an instance of a derived failure class becomes a
		/// plain ImportResult with the same values.
		/// </summary>
		public ImportResult(IImportResult original)
		{
			this.Success = original.Success;
			this.ImportedMethod = original.ImportedMethod;
			this.ImportedType = original.ImportedType;
			this.ImportedData = original.ImportedData;
			this.ImportedFieldData = original.ImportedFieldData;
			this.Measurements = original.Measurements;
			this.ContainerIDs = original.ContainerIDs;
			this.MetaData = original.MetaData != null
				? original.MetaData.ToArray()
				: new MetaData[0];
			this.RawData = original.RawData;
			this.ListData = original.ListData;
			this.ScriptFilePath = original.ScriptFilePath;
			this.IntegrityValidationResult = original.IntegrityValidationResult;
			this.ImportedMethodDescription = original.ImportedMethodDescription;
			this.ImportedMethodImplementation = original.ImportedMethodImplementation;
			this.ErrorMessage = original.ErrorMessage;
		}

		/// <summary>
		/// Failure in which ImportedType becomes None and the data properties stay null. The
		/// integrity result is kept, so the validation details survive the failure.
		/// </summary>
		public ImportResult(RichTextMessage errorMessage, ImportMethod method, IIntegrityValidationResult integrityValidationResult = null)
		{
			this.Success = false;
			this.ErrorMessage = errorMessage;
			this.ImportedMethod = method;
			this.IntegrityValidationResult = integrityValidationResult;
			this.ImportedType = DataType.None;
		}

		public bool Success { get; set; }
		public RichTextMessage ErrorMessage { get; set; }
		public ImportMethod ImportedMethod { get; set; }
		public string ImportedMethodDescription { get; set; }
		public DataType ImportedType { get; set; }
		public Containers<double> ImportedData { get; set; }
		public FieldContainers ImportedFieldData { get; set; }
		public string[] ContainerIDs { get; set; }
		public SupportedMeasurements Measurements { get; set; }
		public string[] ListData { get; set; }
		public string ImportedMethodImplementation { get; set; }
		public string ScriptFilePath { get; set; }
		public MetaData[] MetaData { get; set; }
		public string RawData { get; set; }
		public IIntegrityValidationResult IntegrityValidationResult { get; set; }

		public static ImportResult CreateError(RichTextMessage errorMessage, ImportMethod method = ImportMethod.None)
		{
			return new ImportResult(errorMessage, method);
		}
	}
}
