using NormeRex.QualityControl;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Charts
{
    /// <summary>
    /// Selects the measurements of a QC run in the order they are analyzed.
    /// </summary>
    internal class MeasurementSelector : IMeasurementSelector
    {
        private readonly IQualityMeasurementProvider measurementProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementSelector"/> class.
        /// </summary>
        public MeasurementSelector(IQualityMeasurementProvider measurementProvider)
        {
            this.measurementProvider = measurementProvider ?? throw new ArgumentNullException(nameof(measurementProvider));
        }

        private IQualityMeasurementProvider MeasurementProvider => measurementProvider;

        public IList<IQualityMeasurement> SelectMeasurements(NormeRex.Data.Xml.QualityControl qc, IQualityMeasurement qcRun = null)
        {
            var measurements = MeasurementProvider.GetMeasurements(qc);

            return sortedMeasurements(measurements, qcRun);
        }

        private IList<IQualityMeasurement> sortedMeasurements(IEnumerable<IQualityMeasurement> measurements, IQualityMeasurement qcRun)
        {
            // For QC to work correctly, we need to make sure, that current run is the last one analyzed.
            // Unfortunately, it may not always be the case. This is probably a bug somewhere else, but
            // we need to deal with it here. Here we sort measurements and make sure, that current one, if
            // set, comes before any following runs.
            if (qcRun != null)
            {
                // Except then Union leaves exactly one copy of the current run even if the
                // provider omitted or duplicated it, then orders everything by timestamp.
                measurements = measurements.Except(new[] { qcRun }).Union(new[] { qcRun }).OrderBy(x => x.Timestamp).ToList();
            }

            // OrderBy on IsCurrent puts runs not marked current first (false sorts before true),
            // so a current run ends up last; the sort is stable, so timestamp order holds within
            // each group.
            var result = measurements.OrderBy(x => x.IsCurrent).ThenBy(x => x.Timestamp).ToList();

            //making sure all is good: the last one is mandatory
            markLastMeasurementAsMandatory(result);

            return result;
        }

        /// <summary>
        /// Mutates the last item in place; on an empty list nothing is marked and no exception is
        /// thrown.
        /// </summary>
        private void markLastMeasurementAsMandatory(IList<IQualityMeasurement> measurements)
        {
            var lastMeasurement = measurements.LastOrDefault();

            if (lastMeasurement != null)
            {
                lastMeasurement.IsMandatory = true;
            }
        }
    }
}
