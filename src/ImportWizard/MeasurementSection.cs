/*
 * Groups the import targets for a measurement section and builds them once, on the first read of
 * Targets, through a Lazy wrapper. The list always starts with a target named after the section
 * and a container ids target, both sharing the section's measurements. A field matrix collection
 * follows only when field matrices exist.
 */
namespace ImportWizard
{
    using NormeRex.Desktop.Analysis.Models;
    using NormeRex.Data.Xml;
    using System;
    using System.Collections.Generic;
    using NormeRex.Data;
    using NormeRex.Desktop.DataImport;

    internal class MeasurementSection : ConfigSectionBase, IImportTargetCollection
    {
        readonly SupportedMeasurements measurements;
        readonly Lazy<IReadOnlyList<IImportTarget>> lazyTargets;
        public MeasurementSection(assaySection section, SupportedMeasurements supportedMeasurements)
            : base(section)
        {
            measurements = supportedMeasurements;
            lazyTargets = new Lazy<IReadOnlyList<IImportTarget>>(CreateTargets);
        }


        public SupportedMeasurements Measurements => measurements;

        public IEnumerable<IImportTarget> Targets => lazyTargets.Value;

        IReadOnlyList<IImportTarget> CreateTargets()
        {
            List<IImportTarget> targets = new()
            {
                new NamedImportTarget(CustomName, Measurements),
                new ContainerIdsImportTarget(Measurements),
            };


            Matrix[] fieldMatrices = Measurements.FieldMatrices;
            // A null or an empty matrix array skips the third target, so a section without field
            // matrices yields exactly two targets.
            if (fieldMatrices is not null)
            {
                if (fieldMatrices.Length > 0)
                {
                    // The count passed is the number of matrices; for example, three matrices give
                    // a collection built with length 3.
                    targets.Add(new FieldMatrixTargetCollection(Measurements, Measurements.FieldMatrices.Length));
                }
            }

            return targets;
        }
    }
}
