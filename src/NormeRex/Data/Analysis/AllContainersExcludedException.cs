using System;

namespace NormeRex.Data.Analysis
{
    /// <summary>
    /// Every container of the run is excluded from the analysis, so there is nothing to calculate. The message the
    /// user sees names the containers as the measurements do (plates, racks or plexes; ExceptionToSaamMessageConverter).
    /// </summary>
    [Serializable]
    public class AllContainersExcludedException : Exception
    {
        public AllContainersExcludedException(SupportedMeasurements measurements)
            : base("All containers are marked as excluded from analysis.")
        {
            IsMultiplex = measurements.UsePlexContainers;
            IsRack = measurements.IsRack;
        }

        public bool IsMultiplex { get; }

        public bool IsRack { get; }
    }
}
