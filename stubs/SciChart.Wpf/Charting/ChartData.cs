// Stand-in for SciChart's render pass data (not served): the points and coordinate calculators of one draw of a
// series (the stand-in surface makes no draw pass of its own).
namespace SciChart.Charting.Model
{
    using System.Collections.Generic;

    public interface IPointSeries
    {
        IList<double> XValues { get; }

        IList<double> YValues { get; }
    }
}

namespace SciChart.Charting.Numerics.CoordinateCalculators
{
    using System;

    public interface ICoordinateCalculator<T>
        where T : IComparable
    {
        double GetCoordinate(T dataValue);

        T GetDataValue(double pixelCoordinate);
    }
}
