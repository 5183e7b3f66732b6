/*
 * Turns a sample spec and a context passed to each call into a SampleSchema of (sample type,
 * count) entries. Build stores the context first, and the Layout and ContainerCount properties
 * read through it, so the helpers work only inside a Build call. Under the sample-ids rule it
 * walks every container and every spec type. Otherwise the spec's CountMeaning picks either one
 * total for a single type or one total for each type the layout defines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Helpers;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;

namespace NormeRex.Data.Assays
{
	public class SampleSchemaBuilder
    {
        private readonly ISampleSpecs sampleSpecs;

        public SampleSchemaBuilder(ISampleSpecs sampleSpecs)
        {
            this.sampleSpecs = sampleSpecs ?? throw new ArgumentNullException(nameof(sampleSpecs));
        }

        private ISampleSpecs SampleSpecs { get => sampleSpecs; }

        /// <summary>
        /// Build replaces this on each call; it is null until the first Build.
        /// </summary>
        private ISampleDataContext context;

        private ISampleDataContext Context
        {
            get => context;
            set => context = value;
        }

        private Data.Layout.LayoutDetails.Layout Layout
        {
            get => Context.Layout;
        }

        private int ContainerCount
        {
            get => Context.ContainerCount;
        }

        /// <summary>
        /// A null context throws ArgumentNullException before anything is counted.
        /// </summary>
        public SampleSchema Build(ISampleDataContext context)
        {
            Context = context ?? throw new ArgumentNullException(nameof(context));
            // Only the sample-ids rule (counted for each subset) gives one entry per container and type. Every other rule
            // falls back to totals.
            if (SampleSpecs.Rule != SampleTypeRule.SampleIds)
            {
                return BuildForMeasurementSeries();
            }
            return BuildForRackSeries();
        }

        private SampleSchema BuildForMeasurementSeries()
        {
            SampleSchema sampleSchema = new SampleSchema();
            // CountForDataRowLoop picks its strategy at once, so an unknown CountMeaning throws
            // here. The chosen iterator runs only as this loop pulls from it.
            foreach (var (type, count) in CountForDataRowLoop())
            {
                sampleSchema.Append(type, count);
            }
            return sampleSchema;
        }

        private IEnumerable<(int type, int count)> CountForDataRowLoop()
        {
            switch (SampleSpecs.CountMeaning)
            {
                case LayoutRowCountMeaning.LayoutMaxReplicates:
                    return CountByForEachSubset();
                case LayoutRowCountMeaning.LayoutGroups:
                    return CountByForEachContainer();
                default:
                    // A CountMeaning other than max replicates (one subset) or layout groups (across containers) has no counting
                    // strategy and is rejected.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private IEnumerable<(int type, int count)> CountByForEachSubset()
        {
            // A single entry pairs the first spec type (0 when the spec lists none) with the total
            // over all containers.
            yield return (SampleSpecs.GetSampleTypes().FirstOrDefault(), Layout.CountTotal(SampleSpecs, ContainerCount));
        }

        private IEnumerable<(int type, int count)> CountByForEachContainer()
        {
            foreach (var type in SampleSpecs.GetSampleTypes())
            {
                // Spec types the layout does not define get no entry, so the schema can hold fewer
                // entries than the spec has types.
                if (Layout.GetSampleType(type) is null)
                {
                    continue;
                }
                yield return (type, Layout.CountTotal(type, ContainerCount, SampleSpecs.CountMeaning));
            }
        }

        private SampleSchema BuildForRackSeries()
        {
            var sampleSchema = new SampleSchema();
            // Entries go container by container: with 2 containers and types A and B, the order is
            // A0, B0, A1, B1. Zero containers give an empty schema.
            for (int index = 0; index < ContainerCount; index++)
            {
                foreach (var type in SampleSpecs.GetSampleTypes())
                {
                    var count = Layout.Count(type, index);
                    sampleSchema.Append(type, count);
                }
            }
            return sampleSchema;
        }
    }
}
