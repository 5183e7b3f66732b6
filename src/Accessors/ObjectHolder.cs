namespace Accessors
{
    /// <summary>
    /// Shared slot for the state the expression node hands its name-update delay; while it is unset (null) the
    /// delay restarts with no state, as DelayOperationEngine.Restart does by default.
    /// </summary>
    internal sealed class ObjectHolder
    {
        internal static object ObjectSlot;
    }
}
