using NormeRex.Data.Report;
using static NormeRex.Data.Layout.LayoutDetails;

namespace NormeRex.PlugIns
{
    /// <summary>
    /// Defines a contract for report cells formatter, which generates reporting cells
    /// </summary>
    public interface ICellEvaluator
    {
        /// <summary>
        /// Provides report cell related to the specified sample collection.
        /// </summary>
        /// <param name="sampleInfo">Layout sample info</param>
        /// <returns>Report cell related to layout data.</returns>
        Cell FormatSample(SampleInfo sampleInfo);

        /// <summary>
        /// Formats specific report row.
        /// </summary>
        /// <param name="zPositionIndex">Z plate index.</param>
        /// <returns>Report row.</returns>
        Rep FormatPosition(int zPositionIndex);
    }
}
