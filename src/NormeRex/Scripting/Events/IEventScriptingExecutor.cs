/*
 * Contract that executes for one event type and returns the execution results.
 */
namespace NormeRex.Scripting.Events
{
    using Data.Roslyn;

    public interface IEventScriptingExecutor
    {
        EventExecutionResults Execute(EventType eventType);
    }
}
