namespace NormeRex.Data.MatrixTransform
{
    /// <summary>
    /// Settings of a transform that subtracts a blank, as its description reads them: the blank
    /// sample type and the blank group.
    /// </summary>
    public interface IBlankCorrectionTransformSettings
    {
        byte BlankType { get; }

        string BlankGroup { get; }
    }
}
