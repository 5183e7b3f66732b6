/*
 * Runs a data import in two stages. First it checks permissions, files, modification and
 * certificate for the source, and any failure ends the import early. Then it asks a factory for a
 * scenario enumerator and tries each scenario in turn, stopping at the first successful result. A
 * success reports integrity validation results and writes an audit trail entry. The host state is
 * checked before and after each attempt, so closing the host ends the import with an interrupted
 * result.
 */
namespace NormeRex.Desktop.DataImport
{
	using System;
	using ImportSupport;
	using NormeRex.Desktop.Security;
	using NormeRex.Data;
	using NormeRex.Data.Import;
	using NormeRex.Data.Xml;
	using NormeRex.PlugIns.DataImport;
	using NormeRex.PlugIns.ImportMethod;
	using NormeRex.PlugIns.Logging;
	using NormeRex.PlugIns.IO;
	using NormeRex.PlugIns.Validation;

	public class ImportManager : IImportManager
	{
		private readonly IAuthorizedOperations security;
		private readonly IImportMethodExecutor executor;
		private readonly IImportContextFactory importContextFactory;
		private readonly IImportValidation validation;
		private readonly IImportScenarioEnumeratorFactory scenarioEnumeratorFactory;
		private readonly ILog log;
		/// <summary>
		/// Turns an exception thrown by an import method into an IImportResult, so one failing
		/// method does not stop the loop over scenarios.
		/// </summary>
		private readonly ImportExceptionHandler converter = new ImportExceptionHandler();
		private readonly IntegrityValidationReporter integrityValidationLogger;
		
		private readonly NormeRex.PlugIns.Interfaces.IHostState hostState;

		public ImportManager(
			IAuthorizedOperations security,
			IImportScenarioEnumeratorFactory scenarioEnumeratorFactory,
			IImportMethodExecutor executor,
			IImportContextFactory importContextFactory,
			IImportValidation validation,
			NormeRex.PlugIns.Interfaces.IHostState hostState,
			ILog log)
		{
			if (security == null)
				throw new ArgumentNullException("security");

			this.security = security;
			this.scenarioEnumeratorFactory = scenarioEnumeratorFactory ?? throw new ArgumentNullException("scenarioEnumeratorFactory");
			this.executor = executor ?? throw new ArgumentNullException("executor");
			this.importContextFactory = importContextFactory ?? throw new ArgumentNullException("importContextFactory");
			this.validation = validation ?? throw new ArgumentNullException("validation");
			this.hostState = hostState ?? throw new ArgumentNullException("hostState");
			this.log = log ?? throw new ArgumentNullException("log");

			// The reporter is built from the same security object used for audit entries.
			integrityValidationLogger = new IntegrityValidationReporter(security);
		}

		private IAuthorizedOperations Security
		{
			get { return security; }
		}

		private IImportMethodExecutor Executor
		{
			get { return executor; }
		}

		private IImportContextFactory ImportContextFactory
		{
			get { return importContextFactory; }
		}

		private IImportValidation ImportValidation
		{
			get { return validation; }
		}

		private IImportScenarioEnumeratorFactory ScenarioEnumeratorFactory
		{
			get { return scenarioEnumeratorFactory; }
		}

		private ILog Log
		{
			get { return log; }
		}

		private ImportExceptionHandler Converter
		{
			get { return converter; }
		}

		private IntegrityValidationReporter IntegrityValidationLogger
		{
			get { return integrityValidationLogger; }
		}
		private NormeRex.PlugIns.Interfaces.IHostState HostState
		{
			get { return hostState; }
		}

		/// <summary>
		/// Only source is checked for null here; configuration is passed to the scenario factory
		/// unchecked.
		/// </summary>
		public IImportResult Import(ImportSource source, ImportConfiguration configuration, DataType dataType, bool skipScript = false, bool suppressNotifications = false)
		{
			if (source == null)
				throw new ArgumentNullException("source");

			IImportResult securityResult = CheckImportSecurity(source, dataType);
			if (securityResult != null)
				return securityResult;

			IImportScenarioEnumerator scenarioEnumerator =
				ScenarioEnumeratorFactory.Create(
					configuration,
					dataType,
					skipScript,
					suppressNotifications
				);

			return DoImport(source, dataType, scenarioEnumerator);
		}

		private IImportResult DoImport(ImportSource source, DataType dataType, IImportScenarioEnumerator scenarioEnumerator)
		{
			IImportResult result = null;
			// The previous result is passed by reference, so the enumerator sees the outcome of
			// the last attempt when it moves on; on the first call it is null.
			while (scenarioEnumerator.MoveNext(ref result))
			{
				if (HostClosed())
					return HostClosedResult();

				result = ImportWithScenario(source, scenarioEnumerator.Current, dataType);

				// A result that arrives after the host closed is dropped even if it succeeded, so
				// no integrity report or audit entry is written for it.
				if (HostClosed())
					return HostClosedResult();

				if (result.Success)
				{
					IntegrityValidationLogger.ReportResults(result.IntegrityValidationResult);
					// Measurements log ImportMeasurement; every other data type logs
					// ImportNonMeasurement. The file names are joined with ";", so two files a.csv
					// and b.csv give "Imported Measurements from a.csv;b.csv".
					Security.AddAuditTrailEntryOperation(
						dataType == DataType.Measurements
							? Operations.ImportMeasurement
							: Operations.ImportNonMeasurement,
						string.Format("Imported {0} from {1}", dataType, string.Join(";", source.EnumerateFiles())));

					return result;
				}
			}

			// After every scenario has failed, the last failure is returned. The generic error is
			// used only when the enumerator yielded no scenario at all.
			return result ?? ImportResult.CreateError("No compatible import methods were found.", ImportMethod.None);
		}

		private static ImportResult HostClosedResult()
		{
			return new InterruptedImportResult("Import process aborted: the host was closed.");
		}

		private bool HostClosed()
		{
			if (HostState == null)
				return false;

			return !HostState.IsOpen;
		}


		/// <summary>
		/// Returns null when every check passes. The checks run in a fixed order and the first
		/// failure wins. Failed permission, modification or certificate checks are audited as a
		/// blocked import, while a failed file check returns a plain error with no audit entry.
		/// </summary>
		private IImportResult CheckImportSecurity(ImportSource source, DataType dataType)
		{
			var permissionsValidationResult = ImportValidation.ValidateImportPermissions(source, dataType, true);
			if (!permissionsValidationResult.IsSuccess)
			{
				return BlockImportResult(permissionsValidationResult.ErrorMessage);
			}

			var filesValidationResult = ImportValidation.ValidateImportFiles(source);
			if (!filesValidationResult.IsSuccess)
			{
				return ImportResult.CreateError(filesValidationResult.ErrorMessage, ImportMethod.None);
			}

			var modificationValidationResult = ImportValidation.ValidateNoModification(source, dataType, true);
			if (!modificationValidationResult.IsSuccess)
			{
				return BlockImportResult(modificationValidationResult.ErrorMessage);
			}

			var certificateValidationResult = ImportValidation.ValidateCertificate(source, dataType, true);
			if (!certificateValidationResult.IsSuccess)
			{
				return BlockImportResult(certificateValidationResult.ErrorMessage);
			}
			
			return null;
		}

		private ImportResult BlockImportResult(string message)
		{
			// Each blocked import leaves an audit trail entry with its reason before the blocked
			// result is returned.
			Security.AddAuditTrailEntryOperation("BlockDataImport", "Import blocked. Reason: " + message);
			return new SecurityBlockedImportResult(message);
		}

		/// <summary>
		/// Any exception from a scenario is converted into a result and logged as an error, so
		/// DoImport can go on to the next scenario.
		/// </summary>
		private IImportResult ImportWithScenario(ImportSource source, ImportScenario scenario, DataType dataType)
		{
			try
			{
				return ExecuteScenario(source, scenario, dataType);
			}
			catch (Exception exc)
			{
				IImportResult result = Converter.Convert(scenario.Method, exc);

				Log.Error(
					String.Format("Import method {0} failed to import data.", scenario.Method.Method),
					exc);

				return result;
			}
		}

		private IImportResult ExecuteScenario(ImportSource source, ImportScenario scenario, DataType dataType)
		{
			// A new context is built for each scenario from the data type and that scenario's
			// settings.
			IImportContext context = ImportContextFactory.Create(
				dataType,
				scenario.Settings);

			IImportResult result = Executor.Execute(source, scenario.Method, context);

			// A method that returns no result is reported as invalid, naming both the method and
			// its type.
			if (result == null)
			{
				result = new ImportResult(
					String.Format(
						"The {0} import method ({1}) is invalid.",
						scenario.Method.Method, scenario.Method.TypeName
					),
					scenario.Method.Method,
					null);
			}
			return result;
		}
	}
}
