/*
 * Extends an XY series of doubles with an Errors list, read as one error per point in point order,
 * and a PointsInfo collection of point metadata. Errors starts empty and PointsInfo starts null.
 */
using System.Collections.Generic;

using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Charting.Model.DataSeries;

namespace Charting
{
    internal class ErrorDataSeries : SciChart.Charting.Model.DataSeries.XyDataSeries<double, double>
    {
        private List<double> errors;
        private IEnumerable<DataPoint> pointsInfo;

        public ErrorDataSeries()
            : base()
        {
            Errors = new List<double>();
        }

        public List<double> Errors
        {
            get => errors;
            set => errors = value;
        }

        public IEnumerable<DataPoint> PointsInfo
        {
            get => pointsInfo;
            set => pointsInfo = value;
        }

    }
}
