/*
 * Gathers machine data, the application name and arguments, and metric values. Export then returns
 * them together as one ApplicationPerformanceReport.
 */
using System;

namespace NormeRex.Desktop.Performance
{
    public interface IMetricCollector
    {
        void CollectMachineData();

        void SetApplication(string name, Version version = null);

        void SetApplicationArgument(string name, string value);

        void SetMetricValue(string id, double value);

        ApplicationPerformanceReport Export();
    }
}
