namespace NormeRex.Data.MatrixTransform
{
    /// <summary>
    /// Settings of an outlier removal by %CV, as its description reads them: the %CV threshold and
    /// the number of outliers to remove.
    /// </summary>
    public interface IReplicateOutlierRemovalTransformSettings
    {
        string PCVThreshold { get; }

        int OutliersToRemove { get; }

        bool OutliersToRemoveSpecified { get; }
    }
}
