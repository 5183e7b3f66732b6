/*
 * Runs event scripts kept as XML files, named after the event type, from a global and a local
 * script folder. Each script is deserialized into a Script, its assemblies are merged with any
 * extra ones, an event model of type T is built from the event parameters, and the code runs on
 * the shared ScriptingHost. Local scripts also get the local script assemblies plus the
 * dependencies they reference that are found in the installation folder. TransformData events run
 * only the script for the import's destination; other events run the global script, then the local
 * one. Most script failures are logged and returned as failed results instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Roslyn;
using NormeRex.Data.Xml.Script;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Logging;
using NormeRex.Scripting.Events.EventModelParameters;
using NormeRex.Scripting.Events.EventModels;
using File = System.IO.File;
using Directory = System.IO.Directory;
using Path = System.IO.Path;
using SearchOption = System.IO.SearchOption;

namespace NormeRex.Scripting.Events;

public class ScriptCodeExecutor
{
	#region Private fields

	private readonly IDependencyContainer container;
	private readonly IScriptFolderData folderData;
	private readonly ScriptingHost host;
	private readonly AssemblyLoader assemblyLoader;
	private readonly INormeRexDesktopLocations locations;
	private readonly ILog log;

	#endregion
	#region Constructor

	/// <summary>
	/// Throws ArgumentNullException for a null container before anything is resolved;
	/// executeInIsolation is handed to the host as ExecuteIsolated.
	/// </summary>
	public ScriptCodeExecutor(IDependencyContainer container, bool executeInIsolation)
	{
		this.container = container ?? throw new ArgumentNullException(nameof(container));
		folderData     = Container.Resolve<IScriptFolderData>();
		locations      = Container.Resolve<INormeRexDesktopLocations>();
		log            = Container.Resolve<ILog>();
		assemblyLoader = new AssemblyLoader(Locations, Log);
		host           = new ScriptingHost(Loader, Log)
		{
			ExecuteIsolated = executeInIsolation
		};
	}

	#endregion
	#region Properties

	private IDependencyContainer Container => container;
	private IScriptFolderData FolderData => folderData;
	private ScriptingHost Host => host;
	private AssemblyLoader Loader => assemblyLoader;
	private INormeRexDesktopLocations Locations => locations;
	private ILog Log => log;

	#endregion
	#region Public methods

	/// <summary>
	/// True when either script file exists; both checks read the whole file, and the text is then
	/// discarded.
	/// </summary>
	public bool CanExecute(EventType eventType) => ReadGlobalEventScriptXml(eventType, out _) || ReadLocalEventScriptXml(eventType, out _);

	/// <summary>
	/// T needs a public constructor that takes these parameters, because
	/// ExecuteScriptWithCustomResult creates it through Activator.
	/// </summary>
	public ScriptExecutionResults Execute<T>(EventModelParameters.EventParametersBase parameters) where T : EventBase
	{
		var hasCustomGlobal = ReadGlobalEventScriptXml(parameters.EventType, out var globalScriptXml);
		var hasCustomLocal  = ReadLocalEventScriptXml(parameters.EventType, out var localScriptXml);

		// Neither file exists, so both results come back as not executed.
		if (!hasCustomGlobal && !hasCustomLocal)
		{
			return new ScriptExecutionResults(ScriptExecutionResult.CreateNotExecuted(), ScriptExecutionResult.CreateNotExecuted());
		}

		// Return with standard execution (global script is also standard)
		if (parameters.EventType != EventType.TransformData) { return ExecuteStandard<T>(parameters, localScriptXml, globalScriptXml); }

		// TransformData parameters must be ImportMeasurementsParameters, or this cast throws
		// InvalidCastException.
		return ExecuteWithTransforms<T>((ImportMeasurementsParameters)parameters, localScriptXml, globalScriptXml);
	}

	/// <summary>
	/// Runs only the side named by DestinationType and reports the other as not executed; any other
	/// destination value throws ArgumentOutOfRangeException.
	/// </summary>
	private ScriptExecutionResults ExecuteWithTransforms<T>(ImportMeasurementsParameters importParameters, string? localXml, string? globalXml) where T : EventBase
	{
		ScriptExecutionResult localExecuted;
		ScriptExecutionResult globalExecuted;

		switch (importParameters.DestinationType)
		{
			case EventDestinationType.Local:
			{
				// Local scripts get the protocol assemblies as extra references; global scripts
				// get none.
				localExecuted  = ExecuteScriptWithCustomResult<T>(localXml!, importParameters, GetProtocolAssemblies());
				globalExecuted = ScriptExecutionResult.CreateNotExecuted();
				break;
			}

			case EventDestinationType.Global:
			{
				localExecuted = ScriptExecutionResult.CreateNotExecuted();

				globalExecuted = !string.IsNullOrEmpty(globalXml)
					? ExecuteScriptWithCustomResult<T>(globalXml!, importParameters, null)
					: ScriptExecutionResult.CreateNotExecuted();
				break;
			}

			default: throw new ArgumentOutOfRangeException();
		}

		// The global result is passed first and the local result second.
		return new ScriptExecutionResults(globalExecuted, localExecuted);
	}

	/// <summary>
	/// Runs the global script first, then the local one, each only when its XML is not empty; the
	/// first argument of the result carries the global script's outcome, as in
	/// ExecuteWithTransforms.
	/// </summary>
	private ScriptExecutionResults ExecuteStandard<T>(EventModelParameters.EventParametersBase parameters, string? localXml, string? globalXml) where T : EventBase
	{
		var localExecuted  = ScriptExecutionResult.CreateNotExecuted();
		var globalExecuted = ScriptExecutionResult.CreateNotExecuted();

		if (!string.IsNullOrEmpty(globalXml))
		{
			localExecuted = ExecuteScriptWithCustomResult<T>(globalXml!, parameters, null);
		}

		if (!string.IsNullOrEmpty(localXml))
		{
			globalExecuted = ExecuteScriptWithCustomResult<T>(localXml!, parameters, GetProtocolAssemblies());
		}

		return new ScriptExecutionResults(localExecuted, globalExecuted);
	}

	#endregion
	#region Private methods

	private bool ReadLocalEventScriptXml(EventType eventType, out string? xml)
	{
		// For EventType.TransformData the file name is "TransformData.script.xml".
		var scriptFile = FolderData.GetLocalScriptFileLocation($"{eventType}{".script.xml"}");
		return ReadEventScriptXml(scriptFile, out xml);
	}

	private bool ReadGlobalEventScriptXml(EventType eventType, out string? xml)
	{
		var scriptFile = FolderData.GetGlobalScriptFileLocation($"{eventType}{".script.xml"}");
		return ReadEventScriptXml(scriptFile, out xml);
	}

	/// <summary>
	/// A missing file yields false with null XML; errors while reading an existing file are not
	/// caught here.
	/// </summary>
	private static bool ReadEventScriptXml(string scriptFile, out string? xml)
	{
		xml = null;

		if (!File.Exists(scriptFile)) { return false; }

		xml = File.ReadAllText(scriptFile);
		return true;
	}

	/// <summary>
	/// Empty XML counts as not executed, and XML that cannot be deserialized counts as failed; a
	/// null assembly list becomes an empty array.
	/// </summary>
	private ScriptExecutionResult ExecuteScriptWithCustomResult<T>(string scriptXml, EventModelParameters.EventParametersBase parameters, IReadOnlyList<IScriptAssembly>? additionalAssemblies = null)
		where T : EventBase
	{
		if (string.IsNullOrEmpty(scriptXml)) { return ScriptExecutionResult.CreateNotExecuted(); }

		var parsedScript = DeserializeScriptXml(scriptXml);

		if (parsedScript is null) { return ScriptExecutionResult.CreateFailed(false, new Exception("The script XML is not recognized.")); }

		var assemblies = additionalAssemblies ?? Array.Empty<IScriptAssembly>();
		return ExecuteScriptWithCustomResult<T>(parsedScript, parameters, assemblies);
	}

	/// <summary>
	/// Any deserialization exception is logged and mapped to null, which the caller turns into a
	/// failed result.
	/// </summary>
	private Script? DeserializeScriptXml(string scriptXml)
	{
		try
		{
			return ModelSerializer.DeserializeString<Script>(scriptXml);
		}
		catch (Exception ex)
		{
			Log.Error("Script file content is invalid.", ex);
			return null;
		}
	}

	private ScriptExecutionResult ExecuteScriptWithCustomResult<T>(Script script, EventModelParameters.EventParametersBase parameters, IReadOnlyList<IScriptAssembly> additionalAssemblies)
		where T : EventBase
	{
		try
		{
			// Union drops duplicates between the script's own assemblies and the extra ones; when
			// the script lists none, only the extra ones are used.
			var assemblies = (script.Assemblies?.Union(additionalAssemblies) ?? additionalAssemblies)?.ToArray() ?? Array.Empty<IScriptAssembly>();

			LogUsedAssemblies(assemblies);

			var result = (T)Activator.CreateInstance(typeof(T), parameters)!;

			// The host is shared by every execution, so it is given this script's assemblies and
			// namespaces right before the code runs.
			Host.UpdateAssemblies(assemblies, script.Namespaces);
			return Host.Execute(script.Code, result);
		}
		catch (Exception ex)
		{
			// Catches failures from creating T, updating the host or running the code, so the
			// caller receives a failed result instead of an exception.
			Log.Error(ex.Message, ex);
			return ScriptExecutionResult.CreateFailed(false, ex);
		}
	}

	private void LogUsedAssemblies(IEnumerable<IScriptAssembly> assemblies)
	{
		Log.Debug("The script uses assemblies: " + string.Join(";", assemblies.Select(static x => x.Name)), null);
	}

	private IReadOnlyList<IScriptAssembly> GetProtocolAssemblies()
	{
		Log.Debug("ScriptCodeExecutor.GetProtocolAssemblies()", null);
		Log.Debug($"Local asm folder: {FolderData.LocalAssembliesFolder}", null);
		Log.Debug($"Local asm folder exists: {Directory.Exists(FolderData.LocalAssembliesFolder)}", null);
		var sourceAssemblies = FolderData.GetLocalScriptAssemblies()?.ToArray();

		// With no local script assemblies, dependency scanning is skipped entirely.
		if (sourceAssemblies is null || !sourceAssemblies.Any()) { return Array.Empty<ScriptAssembly>(); }

		return GetProtocolAssemblies(sourceAssemblies);
	}

	/// <summary>
	/// Walks every reference of each source assembly, recursively. It skips references that are
	/// themselves source assemblies (compared by file name) or are already loaded in the AppDomain
	/// (compared by display name), and keeps only those with a file in the installation folder. For
	/// example, if A.dll references B.dll and an already loaded runtime assembly, the runtime
	/// assembly is skipped; B.dll is added with its full path if it is present, and dropped if not.
	/// </summary>
	private IReadOnlyList<IScriptAssembly> GetProtocolAssemblies(ScriptAssembly[] sourceAssemblies)
	{
		var results          = new List<ScriptAssembly>();
		var rootFiles        = GetRootFiles();
		var loadedAsmDetails = AppDomain.CurrentDomain.GetAssemblies();

		foreach (var assemblyDefinition in GetReferencedAssembliesRecursively(sourceAssemblies))
		{
			if (ExcludeFromProtocolAssemblies(assemblyDefinition, sourceAssemblies, loadedAsmDetails)) { continue; }

			var loadedSourceFile = rootFiles.FirstOrDefault(_ => NameMatches(_, assemblyDefinition.FileName, true));

			if (loadedSourceFile is null) { continue; }

			results.Add(new ScriptAssembly { Name = loadedSourceFile });
		}

		// The source assemblies come first, followed by the found dependencies with duplicates
		// removed.
		return sourceAssemblies.Union(results.Distinct()).ToArray();
	}

	private string[] GetRootFiles()
	{
		// Returns full paths of every file directly in the installation folder; subfolders are not
		// searched.
		return Directory.GetFiles(Locations.InstallationFolder, "*", SearchOption.TopDirectoryOnly).ToArray();
	}

	private IEnumerable<AssemblyDefinitionModel> GetReferencedAssembliesRecursively(IEnumerable<ScriptAssembly> sourceAssemblies)
	{
		return sourceAssemblies.SelectMany(_ => Loader.GetReferencedAssembliesRecursive(_.Name));
	}

	private static bool ExcludeFromProtocolAssemblies(AssemblyDefinitionModel foundAssemblyDefinition, ScriptAssembly[] sourceAssemblies, System.Reflection.Assembly[] loadedAssemblies)
	{
		if (sourceAssemblies.Any(_ => NameMatches(_.Name, foundAssemblyDefinition.FileName, true))) { return true; }

		return loadedAssemblies.Any(_ => NameMatches(_.FullName, foundAssemblyDefinition.DisplayName, false));
	}

	/// <summary>
	/// In file-name mode the directory is stripped from the reference only, so "C:\App\B.dll"
	/// matches target "b.dll"; comparison ignores case.
	/// </summary>
	internal static bool NameMatches(string? reference, string? target, bool isFileName) => string.Equals(isFileName ? Path.GetFileName(reference) : reference, target, StringComparison.OrdinalIgnoreCase);

	#endregion
}
