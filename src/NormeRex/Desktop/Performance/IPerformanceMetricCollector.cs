/*
 * Adds Start, whose handle records elapsed time as a metric when disposed.
 */
using System;

namespace NormeRex.Desktop.Performance
{
    public interface IPerformanceMetricCollector : IMetricCollector
    {
        IDisposable Start(string id);
    }
}
