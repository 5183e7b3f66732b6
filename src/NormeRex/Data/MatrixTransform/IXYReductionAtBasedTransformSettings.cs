namespace NormeRex.Data.MatrixTransform
{
    /// <summary>
    /// Settings of an XY reduction read at a cursor, as its description reads them.
    /// </summary>
    public interface IXYReductionAtBasedTransformSettings
    {
        string Cursor { get; }
    }
}
