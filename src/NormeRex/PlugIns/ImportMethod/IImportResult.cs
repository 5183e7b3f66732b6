/*
 * Full import outcome as the rest of the program reads it: success, data and metadata, the method
 * and implementation that produced it, the script path, a rich-text error, the imported type, list
 * data and integrity results.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	using NormeRex.Data;
	using NormeRex.Data.Import;
	using NormeRex.Data.Pmc;
	using NormeRex.Data.Xml;

	public interface IImportResult
	{
		bool Success { get; }
		MetaData[] MetaData { get; }
		string RawData { get; }
		Containers<double> ImportedData { get; }
		FieldContainers ImportedFieldData { get; }
		string[] ContainerIDs { get; }
		SupportedMeasurements Measurements { get; }
		string ImportedMethodDescription { get; }
		ImportMethod ImportedMethod { get; }
		string ImportedMethodImplementation { get; }
		string ScriptFilePath { get; }
		RichTextMessage ErrorMessage { get; }
		DataType ImportedType { get; }
		string[] ListData { get; }
		IIntegrityValidationResult IntegrityValidationResult { get; }
	}
}
