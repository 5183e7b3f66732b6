namespace NormeRex.Data.MatrixTransform
{
    /// <summary>
    /// Settings of an XY transform that evaluates an expression at each point, as its description
    /// reads them.
    /// </summary>
    public interface IXYExpressionTransformSettings
    {
        string Expression { get; }
    }
}
