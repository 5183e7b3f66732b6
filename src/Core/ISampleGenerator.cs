/*
 * Declares a generator that turns a sample block into grid positions, with delegate shapes for
 * position factories and integer tests.
 */
using System.Collections.Generic;

namespace Core
{
    internal delegate IGridPosition PositionFactory(int repeat);

    internal delegate bool IntPredicate(int value);

    internal interface ISampleGenerator
    {
        IEnumerable<IGridPosition> GenerateSamples(ISampleBlock block);
    }
}
