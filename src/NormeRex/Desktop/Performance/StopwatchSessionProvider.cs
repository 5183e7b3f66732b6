/*
 * Returns a new StopwatchPerformanceSession for every StartSession call.
 */
namespace NormeRex.Desktop.Performance
{
    internal class StopwatchSessionProvider : IPerformanceSessionProvider
    {
        public IPerformanceSession StartSession() => new StopwatchPerformanceSession();
    }
}
