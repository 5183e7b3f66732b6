/*
 * Declares lookup of a sample generator by shape key, and a position selector delegate.
 */
using System.Collections.Generic;

namespace Core
{
    internal delegate IEnumerable<IGridPosition> PositionSelector(int value);

    internal interface ISampleGeneratorProvider
    {
        ISampleGenerator GetSampleGenerator(ShapeKey shapeType);
    }
}
