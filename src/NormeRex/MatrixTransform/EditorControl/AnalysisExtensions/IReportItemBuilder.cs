using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.EditorControl.AnalysisExtensions
{
    /// <summary>
    /// This class allows report item creation for a predefined report.
    /// </summary>
    public interface IReportItemBuilder<out T> where T : ReportItemBase, new()
    {
        /// <summary>
        /// Covariant in T, and the new() constraint means T always has a public parameterless
        /// constructor.
        /// </summary>
        T Build();
    }
}
