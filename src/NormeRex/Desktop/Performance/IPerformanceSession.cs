/*
 * Timing session whose ElapsedMilliseconds MetricHandle reads just before disposing it.
 */
using System;

namespace NormeRex.Desktop.Performance
{
    public interface IPerformanceSession : IDisposable
    {
        long ElapsedMilliseconds { get; }
    }
}
