/*
 * Creates one session for each PerformanceMetricCollectorBase.Start call.
 */
namespace NormeRex.Desktop.Performance
{
    public interface IPerformanceSessionProvider
    {
        IPerformanceSession StartSession();
    }
}
