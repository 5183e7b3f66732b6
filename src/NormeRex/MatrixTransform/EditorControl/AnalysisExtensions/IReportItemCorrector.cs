using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.EditorControl.AnalysisExtensions
{
    /// <summary>
    /// This class allows report item update during loading or creation of data analysis
    /// </summary>
    public interface IReportItemCorrector
    {
        /// <summary>
        /// Non-generic entry point that lets correctors of different item types be held and called
        /// together.
        /// </summary>
        void Correct(ReportItemBase reportItem);
    }

    /// <summary>
    /// Contravariant in T, so a corrector for a base report item type can stand in where a derived
    /// type is expected.
    /// </summary>
    public interface IReportItemCorrector<in T> : IReportItemCorrector where T : ReportItemBase
    {
        void Correct(T reportItem);
    }
}
