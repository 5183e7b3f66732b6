namespace NormeRex.Scripting.Events
{
    /// <summary>
    /// The model that results without a script run carry (errors, no script): none was made.
    /// </summary>
    internal static class EventBaseHolder
    {
        internal static readonly EventModels.EventBase EventBaseValue = null;
    }
}
