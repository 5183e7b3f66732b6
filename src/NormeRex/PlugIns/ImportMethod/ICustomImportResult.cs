/*
 * Contract that a custom import plug-in returns, and ImportResult wraps it. Unlike IImportResult,
 * its message is a plain string and it does not name a method, data type or script.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	using NormeRex.Data;
	using NormeRex.Data.Pmc;
	using NormeRex.Data.Xml;

	public interface ICustomImportResult
	{
		bool Success { get; }
		MetaData[] MetaData { get; }
		string RawData { get; }
		Containers<double> ImportedData { get; }
		FieldContainers ImportedFieldData { get; }
		string[] ContainerIDs { get; }
		SupportedMeasurements Measurements { get; }
		string ImportedMethodDescription { get; }
		string ErrorMessage { get; }
		IIntegrityValidationResult IntegrityValidationResult { get; }
	}
}
