/*
 * Lets callers replace the measurement containers and the field measurements.
 */
using NormeRex.Data.Pmc;

namespace NormeRex.Data.Interfaces {
    public interface IMeasurementsOperations {
        void SetMeasurements(Containers<double> containers);
        void SetFieldMeasurements(FieldContainers fieldContainers);
    }
}
