/*
 * Supplies quality measurements read from quality-control files. GetMeasurements gets file
 * references from the injected enumerator, keeps those a subclass accepts through
 * IsFileCompatible, and reads each one with the injected reader. Files that fail to read are
 * skipped quietly. The filtering and reading are deferred, so each enumeration of the result reads
 * the files again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;

namespace NormeRex.QualityControl
{
    public abstract class QualityFilesProvider : IQualityMeasurementProvider
    {
        private readonly IQualityMeasurementEnumerator measurementEnumerator;
        private readonly IQualityFileReader fileReader;

        protected QualityFilesProvider(IQualityMeasurementEnumerator enumerator, IQualityFileReader reader)
        {
            measurementEnumerator = enumerator ?? throw new ArgumentNullException(nameof(enumerator));
            fileReader = reader ?? throw new ArgumentNullException(nameof(reader));
        }

        private IQualityMeasurementEnumerator Enumerator => measurementEnumerator;

        private IQualityFileReader Reader => fileReader;

        public IEnumerable<IQualityMeasurement> GetMeasurements(NormeRex.Data.Xml.QualityControl qualityControl)
        {
            // Enumerate is called right away, but Where runs only while the result is enumerated.
            var files = Enumerator
                .Enumerate(qualityControl)
                .Where(IsFileCompatible);

            return EnumerateMeasurements(files);
        }

        protected abstract bool IsFileCompatible(QualityControlFileReference file);

        /// <summary>
        /// An iterator, so reading happens one file at a time as the caller pulls items.
        /// </summary>
        private IEnumerable<IQualityMeasurement> EnumerateMeasurements(IEnumerable<QualityControlFileReference> paramQcFileRefs)
        {
            foreach (var qcFileRef in paramQcFileRefs)
            {
                // A false result drops this file with no error and moves on to the next reference.
                if (!Reader.TryRead(qcFileRef, out var measurement))
                    continue;

                yield return measurement;
            }
        }
    }
}
