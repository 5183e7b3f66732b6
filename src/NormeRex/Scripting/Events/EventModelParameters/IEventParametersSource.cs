/*
 * Yields a parameter object of the requested subclass for an event type.
 */
namespace NormeRex.Scripting.Events.EventModelParameters
{
    using Data.Roslyn;

    public interface IEventParametersSource
    {
        T GetEventParameters<T>(EventType eventType) where T : EventParametersBase, new();
    }
}
