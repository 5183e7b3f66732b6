/*
 * Turns per-container position lists into a new Layout, copying sample types, size and
 * multiplicity from an existing layout and rebuilding only the containers. Each container gets one
 * SampleInfo per position, in order, and the other methods report on the overlap lists without
 * building anything.
 */
using static NormeRex.Data.Layout.LayoutDetails;
using System;
using System.Collections.Generic;
using System.Linq;
using SampleInfo = NormeRex.Data.Layout.LayoutDetails.SampleInfo;

namespace ImportWizard
{
    internal class LayoutBuilder
    {
        private readonly IReadOnlyList<ContainerPositions> _containers;

        public LayoutBuilder(IReadOnlyList<ContainerPositions> containers)
        {
            _containers = containers;
        }

        private IReadOnlyList<ContainerPositions> Containers => _containers;

        public bool HasNoNonUsedSamples()
        {
            // With no containers the result is true.
            return (Containers.Any()
                ? Containers.Sum(c => c.NonUsedSamplesUPositions.Count)
                : 0) == 0;
        }

        public bool AnyContainerAllUsedOverlap()
        {
            return Containers.Any(c => c.AllUsedSamplesOverlapNonUsed());
        }

        public int CountNonUsedSamples()
        {
            return Containers.Sum(c => c.NonUsedSamplesUPositions.Count);
        }

        public Layout ToLayout(Layout layout)
        {
            // NumPositions from the given layout sets how many entries each container gets,
            // whatever the largest listed position is.
            var containers = Containers.Select(c =>
                new Container(Generate(c, layout.NumPositions))).ToArray();

            return new Layout(
                layout.SampleTypes,
                layout.Width,
                layout.Height,
                containers,
                layout.IsMultiple);
        }

        private IEnumerable<SampleInfo> Generate(ContainerPositions container, int numPositions)
        {
            // Feeds the second SampleInfo argument, starting at 1 and advancing only on slots that
            // were measured.
            int numSampleNotInput = 1;
            for (int pos = 0; pos < numPositions; ++pos)
            {
                // The loop index is 0-based while stored positions are 1-based: with numPositions
                // 4 and not measured {2}, the output is (5,1), (1,0), (5,2), (5,3).
                if (container.NonMeasuredUPositions.Contains(pos + 1))
                {
                    //Replace not measured position by empty value
                    yield return new SampleInfo(1, 0);
                }
                else
                {
                    yield return new SampleInfo(5, numSampleNotInput++);
                }
            }
        }
    }
}
