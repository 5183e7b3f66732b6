using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods
{
	/// <summary>
	/// Represents the result of executing a base import method.
	/// </summary>
	[Serializable]
	public class ImportResult<T>
	{
		/// <summary>
		/// A single constructor sets every field; the public overloads only decide which values are
		/// null and whether the result counts as a success.
		/// </summary>
		protected ImportResult(
			bool success,
			IEnumerable<MetaData> metaData,
			string rawData,
			Containers<T> importedData,
			FieldContainers importedFieldData,
			string[] containerIDs,
			List<string> listData,
			SupportedMeasurements measurements,
			string importedMethodDescription,
			ImportMethod importedMethod,
			string importedMethodImplementation,
			string scriptFilePath,
			string errorMessage,
			DataType importedType)
		{
			Success = success;
			// The metadata is copied into a list so the stored value does not depend on a lazy
			// source.
			MetaData = metaData?.ToList();
			RawData = rawData;
			ImportedData = importedData;
			ImportedFieldData = importedFieldData;
			ContainerIDs = containerIDs;
			Measurements = measurements;
			ListData = listData;
			ImportedMethodDescription = importedMethodDescription;
			ImportedMethod = importedMethod;
			ImportedMethodImplementation = importedMethodImplementation;
			ScriptFilePath = scriptFilePath;
			ErrorMessage = errorMessage;
			ImportedType = importedType;
		}

		/// <summary>
		/// Scripted or direct success results carry no field data and no implementation name.
		/// </summary>
		public ImportResult(
			IEnumerable<MetaData> metaData,
			string rawData,
			Containers<T> importedData,
			string[] containerIDs,
			List<string> listData,
			SupportedMeasurements measurements,
			string importedMethodDescription,
			ImportMethod importedMethod,
			string scriptFilePath,
			DataType importedType) :
				this(true, metaData, rawData, importedData, null, containerIDs, listData, measurements, importedMethodDescription, importedMethod, null, scriptFilePath, null, importedType)
		{
		}

		/// <summary>
		/// Normal constructor
		/// </summary>
		/// <param name="metaData"></param>
		/// <param name="rawData"></param>
		/// <param name="importedData"></param>
		/// <param name="containerIDs"></param>
		/// <param name="measurements"></param>
		/// <param name="importedMethodDescription"></param>
		/// <param name="importedMethod"></param>
		/// <param name="scriptFilePath"></param>
		/// <param name="importedType"></param>
		public ImportResult(
			IEnumerable<MetaData> metaData,
			string rawData,
			Containers<T> importedData,
			FieldContainers fieldData,
			string[] containerIDs,
			List<string> listData,
			SupportedMeasurements measurements,
			string importedMethodDescription,
			ImportMethod importedMethod,
			string scriptFilePath,
			DataType importedType) :
				this(true, metaData, rawData, importedData, fieldData, containerIDs, listData, measurements, importedMethodDescription, importedMethod, null, scriptFilePath, null, importedType)
		{
		}

		/// <summary>
		/// Special circumstances where import method are not Visual Basic, but Custom.
		/// </summary>
		/// <param name="metaData"></param>
		/// <param name="rawData"></param>
		/// <param name="importedData"></param>
		/// <param name="fieldData"></param>
		/// <param name="containerIDs"></param>
		/// <param name="measurements"></param>
		/// <param name="importedMethodDescription"></param>
		/// <param name="importedMethodImplementation"></param>
		public ImportResult(
			IEnumerable<MetaData> metaData,
			string rawData,
			Containers<T> importedData,
			FieldContainers fieldData,
			string[] containerIDs,
			SupportedMeasurements measurements,
			string importedMethodDescription,
			string importedMethodImplementation) :
				this(true, metaData, rawData, importedData, fieldData, containerIDs, null, measurements, importedMethodDescription, ImportMethod.Custom, importedMethodImplementation, null, null, DataType.Measurement)
		{
		}


		/// <summary>
		/// Failed assay data result constructor
		/// </summary>
		/// <param name="errorMessage"></param>
		public ImportResult(string errorMessage, ImportMethod method = ImportMethod.Direct) :
			this(false, null, null, null, null, null, null, null, null, method, null, null, errorMessage, default(DataType))
		{
		}

		/// <summary>
		/// When false, only ErrorMessage and ImportedMethod are meaningful; ImportedType holds the
		/// enum default.
		/// </summary>
		public bool Success { get; }

		public IEnumerable<MetaData> MetaData { get; }

		public string RawData { get; }

		public Containers<T> ImportedData { get; }

		public FieldContainers ImportedFieldData { get; }

		public string[] ContainerIDs { get; }

		public SupportedMeasurements Measurements { get; }

		public string ImportedMethodDescription { get; }

		public ImportMethod ImportedMethod { get; }

		public string ImportedMethodImplementation { get; }

		public string ScriptFilePath { get; }

		public string ErrorMessage { get; }

		public DataType ImportedType { get; }
		public List<string> ListData { get; }
	}

	/// <summary>
	/// ImportResult derivation that represents a situation where the import
	/// method object is unable to infer the container dimensions based on the
	/// data being imported.
	/// </summary>
	public class DimensionsRequiredImportResult<T> : ImportResult<T>
	{
		/// <summary>
		/// The failure is reported through the type, not just the message, so callers can tell this
		/// case apart and ask for dimensions.
		/// </summary>
		public DimensionsRequiredImportResult(string errorMessage, ImportMethod method)
			: base(errorMessage, method)
		{
		}
	}

	/// <summary>
	/// ImportResult derivation that represents a situation where the project was configured to use a MIS script
	/// with no rack information, but more than one of the available scripts was compatible with the import file.
	/// </summary>
	public class AmbiguousImportScriptImportResult<T> : ImportResult<T>
	{
		private readonly ImportScriptData[] _importScriptFilePaths;

		/// <summary>
		/// The message is empty; the candidate scripts are the payload, and callers recognize this
		/// case by its type.
		/// </summary>
		public AmbiguousImportScriptImportResult(ImportScriptData[] importScriptFilePaths, ImportMethod method)
			: base("", method)
		{
			_importScriptFilePaths = importScriptFilePaths;
		}

		public ImportScriptData[] ImportScriptFilePaths { get { return _importScriptFilePaths; } }
	}

	/// <summary>
	/// ImportResult derivation that represents a situation where the project was configured to use a MIS script
	/// but the configuration is incomplete, there's no valid MIS script file path.
	/// </summary>
	public class MisInvalidConfigurationImportResult<T> : ImportResult<T>
	{
		public MisInvalidConfigurationImportResult(string errorMessage)
			: base(errorMessage, ImportMethod.ImportScript)
		{
		}
	}

	/// <summary>
	/// ImportResult derivation that represents a situation where the project was configured to use a Custom import method
	/// but import failed by returning an error message instead of throwing a CustomImportMessageException.
	/// </summary>
	public class CustomImportErrorMessageResult<T> : ImportResult<T>
	{
		public CustomImportErrorMessageResult(string errorMessage)
			: base(errorMessage, ImportMethod.Custom)
		{
		}
	}

	/// <summary>
	/// ImportResult derivation that represents a situation where the project was configured to use a direct
	/// import method but import failed by returning an error message instead of throwing a CustomImportMessageException.
	/// </summary>
	public class DirectImportErrorMessageResult<T> : ImportResult<T>
	{
		public DirectImportErrorMessageResult(string errorMessage)
			: base(errorMessage, ImportMethod.Direct)
		{
		}
	}

	/// <summary>
	/// ImportResult derivation that represents a situation where the project was restricted to one type of import import method but
	/// the file passed is not intended for such import method (e.g. imprort files for standard methods are not excel sheets with 
	/// extensions XLS or XLSX).
	/// </summary>
	[Serializable]
	public class IncompatibleFileForRestrictedImport<T> : ImportResult<T>
	{
		public IncompatibleFileForRestrictedImport(string errorMessage, ImportMethod importMethod)
			: base(errorMessage, importMethod)
		{
		}
	}


	/// <summary>
	/// ImportResult derivation that represents a situation where the execution of an import script has failed.
	/// </summary>
	[Serializable]
	public class ImportScriptExecutionFailedResult<T> : ImportResult<T>
	{
		public ImportScriptExecutionFailedResult(string errorMessage)
			: base(errorMessage, ImportMethod.CellsImport)
		{
		}
	}

	/// <summary>
	/// ImportResult derivation that represents a situation where the project configuration is incompatible with
	/// the selected import method.
	/// </summary>
	public class MeasurementsIncompatibleResult<T> : ImportResult<T>
	{
		private readonly SupportedMeasurements _actualMeasurements;
		private readonly string _methodName;
		private readonly bool _canContinue;

		/// <summary>
		/// Keeps the project measurements and the method name so the caller can explain the
		/// mismatch, and, if canContinue is true, go on after a warning.
		/// </summary>
		public MeasurementsIncompatibleResult(
			string errorMessage,
			ImportMethod method,
			SupportedMeasurements actualMeasurements,
			string methodName,
			bool canContinue)
			: base(errorMessage, method)
		{
			_actualMeasurements = actualMeasurements;
			_methodName = methodName;
			_canContinue = canContinue;
		}

		/// <summary>
		/// Project measurements.
		/// </summary>
		public SupportedMeasurements ActualMeasurements { get { return _actualMeasurements; } }

		/// <summary>
		/// Loaded import method or script name.
		/// </summary>
		public string MethodName { get { return _methodName; } }

		/// <summary>
		/// Whether to ask for confirmation or not.
		/// If import methods throw an exception of this type, import will attempt to continue with a proper message.
		/// </summary>
		public bool CanContinue { get { return _canContinue; } }
	}

	/// <summary>
	/// ImportResult derivation that represents a situation where security settings blocked the import import method.
	/// </summary>
	public class SecurityBlockedImportResult<T> : ImportResult<T>
	{
		public SecurityBlockedImportResult(string errorMessage) :
			base(errorMessage, ImportMethod.Direct)
		{ }
	}

	/// <summary>
	/// Serializable import script location information.
	/// </summary>
	[Serializable]
	public class ImportScriptData
	{
		/// <summary>
		/// DisplayName defaults to an empty string, not null.
		/// </summary>
		public ImportScriptData(string filePath, bool isRack, bool isCustom = false, string displayName = "")
		{
			FilePath = filePath;
			IsRackScript = isRack;
			IsCustom = isCustom;
			DisplayName = displayName;
		}

		public string FilePath { get; private set; }
		public bool IsRackScript { get; private set; }
		public bool IsCustom { get; private set; }
		public string DisplayName { get; private set; }
	}
}
