namespace Charting
{
    /// <summary>
    /// One plotted point with its error value, flag state and indices.
    /// </summary>
    internal class DataPoint
    {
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
