/*
 * Uses StopwatchSessionProvider as the session source, so Start needs no further setup.
 */
namespace NormeRex.Desktop.Performance
{
    public class PerformanceMetricCollector : PerformanceMetricCollectorBase
    {
        protected override IPerformanceSessionProvider PerformanceSessionProvider { get; } = new StopwatchSessionProvider();
    }
}
