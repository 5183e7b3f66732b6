namespace NormeRex.Common.Desktop.ApplicationHelpers
{
    /// <summary>
    /// Callback for the return of something when the task 
    /// starts being operated
    /// </summary>
    public delegate T HandleTaskStartedDelegate<out T>();

    /// <summary>
    /// Calls back with the notification that the 
    /// task has completed
    /// </summary>
    public delegate void HandleTaskCompletedDelegate<in T>(T handle);
}
