/*
 * Supplies measurement data either as double-valued containers or as field containers.
 */
using NormeRex.Data.Pmc;

namespace NormeRex.PlugIns.Interfaces
{
    public interface IMeasurementsOperations
    {
        void SetMeasurements(Containers<double> containers);
        void SetFieldMeasurements(FieldContainers fieldContainers);
    }
}
