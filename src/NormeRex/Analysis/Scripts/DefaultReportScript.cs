/*
 * Runs a report script's code through a scripting host and turns the outcome into a report result.
 * Execute builds an event model from the generator parameters and a host loaded with the script's
 * assemblies plus, when enabled, local assembly files. It then runs the code against that model
 * and reads back what the script wrote into the model's output. A host failure is reported as a
 * missing file, a compilation error or a thrown exception. An exception raised anywhere along the
 * way is caught and reported as an invalid script.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using NormeRex.Data;
using NormeRex.Data.Xml;

using NormeRex.PlugIns;
using NormeRex.PlugIns.Scripts;
using NormeRex.PlugIns.Scripting;
using NormeRex.PlugIns.Scripts.ReportModels;
using NormeRex.PlugIns.Saam;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Configuration;
using NormeRex.Scripting;
using PluginSaamMessageInfo = NormeRex.PlugIns.Saam.PluginSaamMessageInfo;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;
using ScriptAssembly = NormeRex.Data.Xml.Script.ScriptAssembly;


namespace NormeRex.Analysis.Scripts
{
    public class DefaultReportScript : MarshalByRefObject, IReportScript
    {
        /// <summary>
        /// Prefix shared by the catch in Execute and by the missing-file and compilation error
        /// texts.
        /// </summary>
        private const string ScriptIsInvalidText = "Script is invalid:";
        private readonly IDependencyContainer container;
        private readonly IScriptFolderData scriptFolderData;
        private readonly IAnalysisSaamService saamService;
        private IDependencyContainer Container { get { return container; } }
        private IScriptFolderData ScriptFolderData { get { return scriptFolderData; } }
        private IAnalysisSaamService SaamService { get { return saamService; } }

        /// <summary>
        /// Both services are resolved once, here, so a container lacking either fails at
        /// construction rather than at Execute.
        /// </summary>
        public DefaultReportScript(IDependencyContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            this.container = container;
            scriptFolderData = container.Resolve<IScriptFolderData>();
            saamService = container.Resolve<IAnalysisSaamService>();
        }

        /// <summary>
        /// Passed as the callback for AdviceMessageManager in CreateEventParameters; each call
        /// creates a new custom notification kind before showing the message.
        /// </summary>
        private void ShowMessage(string message, SaamMessageType type)
        {
            NotificationKind kind = MtaKnownNotifications.CreateCustom();
            SaamService.ShowSaam(new PluginSaamMessageInfo(kind, message, type, true, true, ""));
        }

        public ReportScriptExecutionResult Execute(NormeRex.Data.Xml.ScriptReport script, ReportScriptGeneratorParameters parameters)
        {
            // Null or empty code returns the shared Empty result without resolving a logger or
            // building a host.
            if (string.IsNullOrEmpty(script.Code))
                return ReportScriptExecutionResult.Empty;

            ReportScriptExecutionResult result = new ReportScriptExecutionResult();
            try
            {
                ScriptExecutionResult scriptExecutionResult;
                ReportScriptEventModel data = ExecuteScript(script, parameters, out scriptExecutionResult);
                FillResult(scriptExecutionResult, data, result);
            }
            catch (Exception ex)
            {
                result.Error = ScriptIsInvalidText + " " + ex.Message;
            }
            return result;
        }

        private ReportScriptEventModel ExecuteScript(NormeRex.Data.Xml.ScriptReport script, ReportScriptGeneratorParameters parameters, out ScriptExecutionResult scriptExecutionResult)
        {
            // The host fills this same instance while running, which is why it is returned for
            // FillReportResult to read from Out.
            ReportScriptEventModel data = CreateEventData(parameters);
            ScriptingHost host = CreateScriptingHost(script, parameters.Data);
            scriptExecutionResult = host.Execute(script.Code, data);
            return data;
        }

        private ReportScriptEventModel CreateEventData(ReportScriptGeneratorParameters parameters)
        {
            return new ReportScriptEventModel(CreateEventParameters(parameters));
        }

        private ReportScriptEventModelParameters CreateEventParameters(ReportScriptGeneratorParameters parameters)
        {
            IProcessorData processorData = parameters.Data;
            // A missing "ContentFolder" extension gives Protocol an empty folder string.
            string contentFolder = processorData.Extensions.TryGetValue("ContentFolder", out var folder) ? folder : string.Empty;
            return new ReportScriptEventModelParameters(
                    processorData,
                    parameters.EvaluatorFacade,
                    new ScriptUi(new AdviceMessageManager(ShowMessage)),
                    new Protocol(contentFolder),
                    ScriptFolderData.ScriptLogsFile,
                    parameters.ZContainerNum + 1);
        }

        private void FillResult(ScriptExecutionResult scriptExecutionResult, ReportScriptEventModel data, ReportScriptExecutionResult result)
        {
            if (scriptExecutionResult.Success)
            {
                FillReportResult(data, result);
            }
            else
            {
                FillErrorResult(scriptExecutionResult, result);
            }
        }

        private void FillReportResult(ReportScriptEventModel data, ReportScriptExecutionResult result)
        {
            // The host reporting success only means the code ran; an error the script itself set
            // in Out still replaces the report nodes.
            if (string.IsNullOrEmpty(data.Out.Error))
            {
                result.ReportXmlNodes = data.Out.OutStrings.ToArray();
            }
            else
            {
                result.Error = ScriptingHost.RemoveDefaultRoslynStackTrace(data.Out.Error);
            }
        }

        private ScriptingHost CreateScriptingHost(NormeRex.Data.Xml.ScriptReport script, IProcessorData processorData)
        {
            Dictionary<string, string> processorExtensions = processorData.Extensions;
            string propertyName = ScriptFolderData.LocalAssembliesFolder;
            // Local assemblies are added only when the extensions contain a key equal to the
            // configured folder value; the files then come from ScriptFolderData's folder and all
            // its subfolders.
            bool localAssembliesFolderSet = processorExtensions.ContainsKey(propertyName);
            IEnumerable<ScriptAssembly> localAssemblies = localAssembliesFolderSet
                    ? Paths.EnumerateFiles(ScriptFolderData.LocalAssembliesFolder, new[] { "*.exe", "*.dll", "*.tlb", "*.ocx", "*.olb" }, SearchOption.AllDirectories)
                        .Select(x => new ScriptAssembly() { Name = x })
                    : Enumerable.Empty<ScriptAssembly>();

            ScriptingHost host = ConstructScriptingHost();

            // With no script assemblies, only the local ones are passed; otherwise both sets are
            // combined with Union.
            host.UpdateAssemblies(script.Assemblies?.Union(localAssemblies) ?? localAssemblies, script.Namespaces);
            return host;
        }

        private ScriptingHost ConstructScriptingHost()
        {
            ILog logger = Container.Resolve<ILog>();
            // A new host is built for each run, with one resolved logger shared by the assembly
            // loader and the host.
            return new ScriptingHost(new AssemblyLoader(Container.Resolve<INormeRexDesktopLocations>(), logger), logger) { ExecuteIsolated = false };
        }

        private void FillErrorResult(ScriptExecutionResult scriptExecutionResult, ReportScriptExecutionResult result)
        {
            FileNotFoundException cause = scriptExecutionResult.Exception as FileNotFoundException;
            if (cause != null)
            {
                // Trailing periods are trimmed so the file name follows a colon, e.g. a message
                // ending "file." reads "...file: " followed by FileName.
                result.Error = ScriptIsInvalidText + " " + ScriptingHost.RemoveDefaultRoslynStackTrace(cause.Message).TrimEnd('.') + ": " + cause.FileName;
                return;
            }

            // Compilation errors get the invalid-script prefix; runtime exceptions get an
            // "Exception:" prefix plus the trimmed stack trace.
            result.Error = scriptExecutionResult.HasCompilationErrors
                ? ScriptIsInvalidText + " " + scriptExecutionResult.Exception.Message
                : "Exception: " + scriptExecutionResult.Exception.Message + " " + ScriptingHost.RemoveDefaultRoslynStackTrace(scriptExecutionResult.Exception.StackTrace);
        }
    }
}
