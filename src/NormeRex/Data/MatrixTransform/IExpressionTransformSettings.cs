namespace NormeRex.Data.MatrixTransform
{
    /// <summary>
    /// Settings of a transform that evaluates one expression, as its description reads them.
    /// </summary>
    public interface IExpressionTransformSettings
    {
        string Value { get; }
    }
}
