/*
 * Imports measurement data by running user event scripts instead of parsing files directly. Import
 * or ImportMultipleFiles checks the data type, then GetExecutor builds a fresh scripting manager
 * and fills the executor's parameters from the import context and event configuration.
 * Import(executor) runs the script. The result is then narrowed step by step: local script before
 * global, then script success, then model contents, then required collections. Only when every
 * check passes is an ImportResult built from the script's containers, measurements, raw data and
 * merged metadata.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NormeRex.Data.Import;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Scripts;
using NormeRex.Scripting.Events;
using NormeRex.Scripting.Events.EventModelParameters;
using NormeRex.PlugIns.Interfaces;
using NormeRex.Scripting.Events.EventModels;
using EventType = NormeRex.Data.Roslyn.EventType;
using DataType = NormeRex.Data.DataType;

namespace NormeRex.ImportMethods.Event
{
    /// <summary>
    /// Also acts as the IEventParametersSource handed to the scripting container, so scripts obtain
    /// their parameter objects from this instance.
    /// </summary>
    public class Event : IImportMethod, IEventParametersSource
    {
        private const string NotSupportedDataTypeMessage = "Event import method available only for measurements data type.";
        private const string ExecutionFailedMessage = "Script execution failed.";

        public Data.Xml.ImportMethod Method => Data.Xml.ImportMethod.Event;
        public string Name => Method.ToString();
        public bool IsFallback => false;
        public int Priority => int.MaxValue;
        /// <summary>
        /// Passed as the third argument to EventScriptingManager; true by default and false only
        /// for instances built by CreateSingleThreaded.
        /// </summary>
        private bool ExecuteInIsolation { get; set; } = true;
        public static Event CreateSingleThreaded() { return new Event { ExecuteInIsolation = false }; }

        /// <summary>
        /// The data type is checked before any executor is created, so non-measurement imports
        /// never touch the script folders.
        /// </summary>
        public IImportResult Import(IImportFile file, IImportContext context)
        {
            if (context.DataType != DataType.Measurements)
            {
                return ImportResult.CreateError(NotSupportedDataTypeMessage, Method);
            }

            var executor = GetExecutor(context);
            if (executor == null) return GetScriptInitFailure();
            executor.Parameters.File = file;

            return Import(executor);
        }

        /// <summary>
        /// The sequence is copied to an array so the script sees a fixed set of files even if the
        /// source enumerable is lazy.
        /// </summary>
        public IImportResult ImportMultipleFiles(IEnumerable<IImportFile> files, IImportContext context)
        {
            if (context.DataType != DataType.Measurements)
            {
                return ImportResult.CreateError(NotSupportedDataTypeMessage, Method);
            }

            var executor = GetExecutor(context);
            if (executor == null) return GetScriptInitFailure();
            executor.Parameters.Files = files.ToArray();

            return Import(executor);
        }

        private IImportResult GetScriptInitFailure()
        {
            return new ImportScriptExecutionFailedResult("The script parameters could not be initialized.");
        }

        /// <summary>
        /// Returns null when the manager cannot prepare an executor, which both callers turn into a
        /// script-initialization failure. The layout is cast with "as", so any layout that is not a
        /// LayoutDetails.Layout reaches the script as null.
        /// </summary>
        private EventScriptingExecutor<ImportMeasurementsParameters> GetExecutor(IImportContext context)
        {
            var eventConfig = context.Settings.EventConfig;

            var executor = CreateManager(eventConfig).PrepareExecutor<ImportMeasurementsParameters>(EventType.ImportMeasurements);
            if (executor == null) return null;

            executor.Parameters.LayoutDetails = context.Layout as Data.Layout.LayoutDetails.Layout;
            executor.Parameters.Measurements = context.Measurements;
            executor.Parameters.ContentFolder = GetContentFolder(eventConfig);
            executor.Parameters.LogsFilePath = eventConfig.LogsFile;
            executor.Parameters.DestinationType = eventConfig.Type;

            return executor;
        }

        /// <summary>
        /// Example: LocalScriptsFolder "scripts" gives "scripts" joined with "Content" by the
        /// platform separator; a null or empty folder gives null rather than a path under the
        /// current directory.
        /// </summary>
        private static string GetContentFolder(EventConfig eventConfig)
        {
            if (!string.IsNullOrEmpty(eventConfig.LocalScriptsFolder))
            {
                return Path.Combine(eventConfig.LocalScriptsFolder, "Content");
            }

            return null;
        }

        private IImportResult Import(EventScriptingExecutor<ImportMeasurementsParameters> executor)
        {
            var execution = executor.Execute(EventType.ImportMeasurements);
            return ProcessExecutionResults(execution);
        }

        /// <summary>
        /// A local script takes precedence: the global result is consulted only when no local
        /// script exists, even if the local one failed. With neither present, a plain error is
        /// returned.
        /// </summary>
        private IImportResult ProcessExecutionResults(EventExecutionResults results)
        {
            if (results.LocalExecutionResult.ScriptExists)
            {
                return GetExecutionImportResult(results.LocalExecutionResult);
            }

            if (results.GlobalExecutionResult.ScriptExists)
            {
                return GetExecutionImportResult(results.GlobalExecutionResult);
            }

            return ImportResult.CreateError("Event scripts wasn't executed.", Data.Xml.ImportMethod.Event);
        }

        private IImportResult GetExecutionImportResult(EventExecutionResult executionResult)
        {
            if (!executionResult.IsSuccess)
            {
                return new ImportScriptExecutionFailedResult("Script execution failed. " + executionResult.ErrorMessage);
            }

            // A direct cast, so a model of another type throws; a null model passes through and is
            // caught by the null-conditional check below.
            var model = (ImportMeasurementsEventModel) executionResult.ModelBase;

            if (model?.Import?.ImportResult == null)
            {
                return new ImportScriptExecutionFailedResult("The script successfully executed, however, no measurement data values were imported.");
            }

            // A script that ran but reported Success as false or null yields an error carrying the
            // execution's message, or an empty string when there is none.
            if (model.Import?.ImportResult?.Success != true)
            {
                return ImportResult.CreateError((executionResult.ErrorMessage ?? ""));
            }

            return ValidateAndConvertFromEventImportResult(model);
        }

        /// <summary>
        /// Containers and Measurements are required because CreateImportResult copies them straight
        /// into the result; RawData and MetaData may be null.
        /// </summary>
        private IImportResult ValidateAndConvertFromEventImportResult(ImportMeasurementsEventModel model)
        {
            if (model.Import.ImportResult == null)
            {
                return new ImportScriptExecutionFailedResult("Import result should not be equals to null.");
            }

            if (model.Import.ImportResult.Containers == null)
            {
                return new ImportScriptExecutionFailedResult("Import result is invalid: Containers should not be equal to null.");
            }

            if (model.Import.ImportResult.Measurements == null)
            {
                return new ImportScriptExecutionFailedResult("Import result is invalid: Measurements should not be equal to null.");
            }

            return CreateImportResult(model.Import);
        }

        private IImportResult CreateImportResult(IEventImport import)
        {
            return new ImportResult(Data.Xml.ImportMethod.Event, DataType.Measurements)
            {
                ImportedData = import.ImportResult.Containers,
                Measurements = import.ImportResult.Measurements,
                RawData = import.ImportResult.RawData,
                MetaData = GetMeta(import)
            };
        }

        /// <summary>
        /// Default metadata is read from the file only when it exists, and user entries are rebuilt
        /// from their names and values. Example: 2 default items and 3 script items give a
        /// 5-element array with the defaults first.
        /// </summary>
        private MetaData[] GetMeta(IEventImport import)
        {
            var defaultMeta = import.File.Exists ? 
                ImportExtensions.GetDefaultMetaData(import.File) : 
                Enumerable.Empty<MetaData>();

            var userMetaData = import.ImportResult.MetaData == null
                ? Enumerable.Empty<MetaData>()
                : import.ImportResult.MetaData.Select(m => new MetaData(m.LongName, m.ShortName, m.Value));

            return defaultMeta.Concat(userMetaData).ToArray();
        }

        public void SetSpecificCulture(CultureInfo cultureInfo)
        {
        }

        /// <summary>
        /// A new container is built on each call, so every import gets its own registrations for
        /// folder data and parameter source.
        /// </summary>
        private EventScriptingManager CreateManager(EventConfig eventConfig)
        {
            var container = new Container();
            var data = new ScriptFolderData(eventConfig.LocalScriptsFolder, eventConfig.GlobalScriptsFolder, eventConfig.LocalAssembliesFolder, eventConfig.LogsFile);
            container.RegisterInstance<IScriptFolderData>(data);
            
            container.RegisterInstance<IEventParametersSource>(this);

            return new EventScriptingManager(container, true, ExecuteInIsolation);
        }

        /// <summary>
        /// Returns a new default instance of the requested type without using the event type,
        /// leaving all parameter values to be set by GetExecutor and the Import overloads.
        /// </summary>
        T IEventParametersSource.GetEventParameters<T>(EventType eventType)
        {
            var result = new T();

            return result;
        }
    }
}
