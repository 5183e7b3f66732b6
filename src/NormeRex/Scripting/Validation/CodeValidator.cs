/*
 * Checks user script code by compiling it against a type chosen from the event type, then returns
 * either a plain valid/invalid answer or a list of positioned errors. The constructor resolves the
 * folder data and the scripting host from the container, and both stay fixed for the validator's
 * lifetime. UpdateAssemblies hands references and namespaces to the host and sets Initialized,
 * which Dispose clears again. Error lists are built from the host's diagnostics, with the script's
 * entry-point type name masked as "EventScript".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Roslyn;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Scripts.Events;

namespace NormeRex.Scripting.Validation
{
	public class CodeValidator : IDisposable
	{
		/// <summary>
		/// Throws ArgumentNullException on a null container before anything is resolved.
		/// </summary>
		public CodeValidator(IDependencyContainer container)
		{
			if (container == null)
			{
				throw new ArgumentNullException(nameof(container));
			}

			Container = container;
			FolderData = Container.Resolve<IScriptFolderData>();
			ScriptingHost = Container.Resolve<ScriptingHost>();
		}

		#region Dependency Injected

		private IDependencyContainer Container { get; }

		private IScriptFolderData FolderData { get; }

		private ScriptingHost ScriptingHost { get; }

		#endregion

		public bool Initialized { get; private set; }

		/// <summary>
		/// Both arguments are optional, and namespaces go to the host unchanged.
		/// </summary>
		public void UpdateAssemblies(IEnumerable<IScriptAssembly> assemblies = null, IEnumerable<IScriptNamespace> namespaces = null)
		{
			// With no folder data the given assemblies pass through, even when null. Otherwise a
			// null argument means only the local script assemblies are used, and a non-null one is
			// merged with them by Union, which drops duplicates.
			IEnumerable<IScriptAssembly> all = FolderData == null ? assemblies : assemblies?.Union(FolderData.GetLocalScriptAssemblies()) ?? FolderData.GetLocalScriptAssemblies();

			ScriptingHost.UpdateAssemblies(all, namespaces);
			Initialized = true;
		}

		/// <summary>
		/// A null eventType compiles against the report model rather than an event class. The code
		/// counts as valid only when the host returns no diagnostics at all.
		/// </summary>
		public bool GetIsCodeValid(string code, EventType? eventType)
		{
			if (ScriptingHost == null)
			{
				throw new ArgumentException("Scripting host not initialized.");
			}

			var script = CreateScript(code, eventType, out var diagnostics);

			return !diagnostics.Any();
		}

		public IEnumerable<ScriptCompilationError> GetCompilationErrors(string code, EventType? eventType)
		{
			if (ScriptingHost == null)
			{
				throw new ArgumentException("Scripting host not initialized.");
			}

			var script = CreateScript(code, eventType, out var diagnostics);
			// The name is read before the errors are built so that every message mentioning it can
			// be rewritten.
			var eventScriptName = GetEventScriptName(script);
			var errors = GetCompilationErrors(diagnostics, eventScriptName);

			// The compilation is massive. Manually call GC after creating the errors.
			GC.Collect();

			return errors;
		}

		/// <summary>
		/// Picks the type argument passed to the host's CreateScript from the event type, and the
		/// host's diagnostics come back through the out parameter.
		/// </summary>
		private Microsoft.CodeAnalysis.Scripting.Script<object> CreateScript(string code, EventType? eventType, out IEnumerable<Microsoft.CodeAnalysis.Diagnostic> diagnostics)
		{
			if (eventType == null)
			{
				return ScriptingHost.CreateScript<IReportScriptEventModel>(code, out diagnostics);
			}

			// Several event types share one mock because their script surface is the same, so
			// PreSave and PreSaveImported compile against identical members. A new event type throws
			// here until it gets a case.
			switch (eventType)
			{
				case EventType.Loaded:
					return ScriptingHost.CreateScript<LoadedMock>(code, out diagnostics);
				case EventType.PreCalculate:
					return ScriptingHost.CreateScript<PreCalculateMock>(code, out diagnostics);
				case EventType.Calculated:
					return ScriptingHost.CreateScript<CalculatedMock>(code, out diagnostics);
				case EventType.PreRender:
					return ScriptingHost.CreateScript<PreRenderMock>(code, out diagnostics);
				case EventType.PreSave:
				case EventType.PreSaveImported:
					return ScriptingHost.CreateScript<PreSaveMock>(code, out diagnostics);
				case EventType.Saved:
				case EventType.SavedImported:
					return ScriptingHost.CreateScript<SavedMock>(code, out diagnostics);
				case EventType.PreExit:
					return ScriptingHost.CreateScript<PreExitMock>(code, out diagnostics);
				case EventType.Custom:
					return ScriptingHost.CreateScript<CustomMock>(code, out diagnostics);
				case EventType.ImportMeasurements:
					return ScriptingHost.CreateScript<ImportMeasurementsMock>(code, out diagnostics);
				case EventType.CalculationStarted:
					return ScriptingHost.CreateScript<CalculationStartedMock>(code, out diagnostics);
				default:
					throw new ArgumentOutOfRangeException(nameof(eventType), eventType, "EventType not supported.");
			}
		}

		private string GetEventScriptName(Microsoft.CodeAnalysis.Scripting.Script<object> script)
		{
			// Returns the metadata name of the type that holds the compilation's entry point,
			// using a default cancellation token.
			return script.GetCompilation().GetEntryPoint(default).ContainingType.MetadataName;
		}

		/// <summary>
		/// ToArray forces every diagnostic to be mapped here, before the caller runs GC.Collect and
		/// returns the list.
		/// </summary>
		private static IReadOnlyList<ScriptCompilationError> GetCompilationErrors(IEnumerable<Microsoft.CodeAnalysis.Diagnostic> diagnostics, string eventScriptName)
		{
			return diagnostics.Select(e =>
			{
				var lineSpan = e.Location.GetLineSpan();

				return new ScriptCompilationError(e.GetMessage().Replace(eventScriptName, "EventScript"),
					lineSpan.StartLinePosition.Line + 1,
					lineSpan.StartLinePosition.Character,
					e.Location.SourceSpan.Start,
					e.Location.SourceSpan.Length);
			}).ToArray();
		}

		public void Dispose() 
		{
			// Only resets the flag and forces a collection; the resolved services are left as they
			// are.
			Initialized = false;
			GC.Collect();
		}
	}
}
