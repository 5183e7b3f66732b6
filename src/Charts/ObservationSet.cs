/*
 * Copies a sequence of QC measurement results and sorts them once, at construction, into included
 * and excluded lists, based on success, the current and mandatory flags and the observation's
 * inclusion setting. It then exposes the results as double arrays for analysis. A failed result
 * that is neither current nor mandatory is deferred and goes into neither list, unless the
 * settings exclude all previous observations. Indices are held only as given through
 * SetObservationIndices.
 */
using NormeRex.Data.Xml;
using System.Collections.Generic;
using System.Linq;

namespace Charts
{
    internal class ObservationSet
    {
        private readonly ObservationSettings observationSettings;
        private readonly IReadOnlyList<MeasurementResult> qcObservations;
        /// <summary>
        /// Filled only by categorizeObservations; every successful result lands here whatever its
        /// other flags.
        /// </summary>
        private readonly List<MeasurementResult> includedObservations = new List<MeasurementResult>();
        private readonly List<MeasurementResult> excludedObservations = new List<MeasurementResult>();
        private readonly List<int> observationIndices = new List<int>();

        public ObservationSet(ObservationSettings observationSettings, IEnumerable<MeasurementResult> qcObservations)
        {
            this.observationSettings = observationSettings;

            // The copy fixes the set, so later changes to the caller's sequence cannot shift the
            // categories or values already computed, and a lazy query is enumerated only once.
            this.qcObservations = new List<MeasurementResult>(qcObservations);

            categorizeObservations();
        }

        public ObservationSettings ObservationSettings => observationSettings;
        public IReadOnlyList<MeasurementResult> Observations => qcObservations;
        public bool HasObservations => Observations.Any();
        public IReadOnlyList<MeasurementResult> IncludedObservations => includedObservations;
        public IReadOnlyList<MeasurementResult> ExcludedObservations => excludedObservations;
        public IReadOnlyList<int> ObservationIndices => observationIndices;

        private void categorizeObservations()
        {
            includedObservations.Clear();

            foreach (var observation in Observations)
            {
                var category = getObservationCategory(observation);

                switch (category)
                {
                    case ObservationCategory.Included:
                        includedObservations.Add(observation);
                        break;

                    case ObservationCategory.Excluded:
                        excludedObservations.Add(observation);
                        break;
                }
            }
        }

        /// <summary>
        /// A successful result is always included. A failed result that is neither current nor
        /// mandatory is deferred when inclusion is anything but ExcludeAll. The same result under
        /// ExcludeAll is excluded, and so is any failed current or mandatory result.
        /// </summary>
        private ObservationCategory getObservationCategory(MeasurementResult observation)
        {
            if (observation.IsSuccess)
            {
                return ObservationCategory.Included;
            }

            if (!observation.IsCurrent && !observation.IsMandatory && this.ObservationSettings.PreviousObservationsInclusionForQualification != ObservationsInclusion.ExcludeAll)
            {
                return ObservationCategory.Deferred;
            }

            return ObservationCategory.Excluded;
        }

        /// <summary>
        /// Replaces, rather than appends to, any indices from an earlier call.
        /// </summary>
        public void SetObservationIndices(IEnumerable<int> indices)
        {
            this.observationIndices.Clear();
            this.observationIndices.AddRange(indices);
        }

        public double[] GetIncludedValues() => toDoubleArray(IncludedObservations);
        public double[] GetAllValues() => toDoubleArray(Observations);

        /// <summary>
        /// Current and mandatory results count here whether or not they succeeded.
        /// </summary>
        public double[] GetQualifyingValues() => toDoubleArray(Observations.Where(x => x.IsCurrent || x.IsMandatory));

        private static double[] toDoubleArray(IEnumerable<MeasurementResult> observations) => observations.Select(x => x.Result).ToArray();

        /// <summary>
        /// Throws InvalidOperationException on an empty set, so check HasObservations first.
        /// </summary>
        public double GetLastResult() => Observations.Last().Result;

        /// <summary>
        /// Deferred has no list of its own, so deferred results appear only in Observations and
        /// GetAllValues.
        /// </summary>
        private enum ObservationCategory
        {
            Included,
            Excluded,
            Deferred,
        }
    }
}
