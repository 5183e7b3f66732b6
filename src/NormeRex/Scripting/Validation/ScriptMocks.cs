/*
 * Declares event classes with no behaviour whose members match each event's script interface, so
 * script code can be compiled and checked against them. Their properties are get-only and never
 * assigned here, so they serve only as a member surface. CodeValidator maps each EventType to one
 * of these classes.
 */
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Scripts;
using NormeRex.PlugIns.Scripts.Events;

namespace NormeRex.Scripting.Validation
{
	public abstract class ScriptMockBase : IEventBase
	{
		/// <summary>
		/// Throws NotSupportedException on every call, so a script that reaches it at run time
		/// fails.
		/// </summary>
		public bool PostScriptAction(out string errorMessage)
		{
			throw new System.NotSupportedException();
		}

		public IScriptErrorReporting Out { get; }

		public IEventScriptUi Ui { get; }
	}

	/// <summary>
	/// Adds the typed In property for events that take input, and the type argument must implement
	/// IScriptIn.
	/// </summary>
	public abstract class ScriptInMockBase<T> : ScriptMockBase where T : IScriptIn
	{
		public T In { get; }
	}

	public class LoadedMock : ScriptInMockBase<IOrdinaryScriptIn>, ILoaded<IOrdinaryScriptIn>
	{
	}

	public class PreCalculateMock : ScriptInMockBase<IPreCalculateScriptIn>, IPreCalculate<IPreCalculateScriptIn>
	{
	}

	public class CalculatedMock : ScriptInMockBase<IOrdinaryScriptIn>, ICalculated<IOrdinaryScriptIn>
	{
	}

	public class PreRenderMock : ScriptInMockBase<IOrdinaryScriptIn>, IPreRender<IOrdinaryScriptIn>
	{
		public IReport Report { get; }
	}

	public class PreSaveMock : ScriptInMockBase<ISaveEventIn>, IPreSave<ISaveEventIn>
	{
	}

	public class SavedMock : ScriptInMockBase<ISaveEventIn>, ISaved<ISaveEventIn>
	{
	}

	public class PreExitMock : ScriptInMockBase<IOrdinaryScriptIn>, IPreExit<IOrdinaryScriptIn>
	{
	}

	public class CustomMock : ScriptInMockBase<ICustomScriptIn>, ICustom<ICustomScriptIn>
	{
		public ICustomScriptOperations Analysis { get; set; }
	}

	/// <summary>
	/// Derives from ScriptMockBase directly, so there is no In property and scripts reach the data
	/// through Import.
	/// </summary>
	public class ImportMeasurementsMock : ScriptMockBase, IImportMeasurements
	{
		public IEventImport Import { get; }
	}

	public class CalculationStartedMock : ScriptInMockBase<ICalculationStartedScriptIn>, ICalculationStarted<ICalculationStartedScriptIn>
	{
		public IFunctionContext FunctionContext { get; }

		/// <summary>
		/// The body is empty, so calls have no effect while scripts that register functions still
		/// compile.
		/// </summary>
		public void AddFunction(string name, ExpressionFunc func, bool isGroupListOperation)
		{
		}
	}
}
