namespace Charting
{
    /// <summary>
    /// One plotted point with its error value, flag state and indices.
    /// </summary>
    internal class DataPoint
    {
        public DataPoint()
        {
        }

        /// <summary>A point of the chart's XML: its flag, label, error, id and indices (-1 where not given).</summary>
        public DataPoint(NormeRex.Data.Xml.ChartTypeDataSeriesPoint point)
        {
            X = point.X;
            Y = point.Y;
            IsFlagged = point.FlaggedSpecified && point.Flagged;
            LabelText = point.Label;
            Error = point.Error;
            Id = point.Id;
            ContainerIndex = point.ContainerIndexSpecified ? point.ContainerIndex : -1;
            PointIndex = point.PointIndexSpecified ? point.PointIndex : -1;
        }

        /// <summary>A point added beside the measured ones (drawn with a marker annotation of its own).</summary>
        public bool IsAdditionalPoint { get; set; }

        public double X { get; set; }
        public double Y { get; set; }
        public bool IsFlagged { get; set; }
        public string LabelText { get; set; }
        public double Error { get; set; }
        public string Id { get; set; }
        public int ContainerIndex { get; set; }
        public int PointIndex { get; set; }
    }
}
