using NormeRex.Data.Xml;

namespace NormeRex.Data.MatrixTransform
{
    /// <summary>
    /// Settings of a reduction to a peak, as its description reads them.
    /// </summary>
    public interface IReductionPeakTransformSettings
    {
        ReductionPeaks Peak { get; }

        bool PeakSpecified { get; }
    }
}
