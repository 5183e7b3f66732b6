using System.Collections.Generic;
using NormeRex.MatrixTransform.Analysis.ReportContents;
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.Analysis.TransformData
{
    /// <summary>
    /// Interface for Transform Data
    /// </summary>
    public interface ITransformData
    {
        /// <summary>
        /// Gets or sets For Plates
        /// </summary>
        List<int> ForPlates { get; set; }

        /// <summary>
        /// Create Analysis Control
        /// </summary>
        /// <param name="id">the Analysis Control id</param>
        /// <returns>the AnalysisControl</returns>
        AnalysisControl CreateAnalysisControl(string id);

        /// <summary>
        /// Get report content items
        /// </summary>
        /// <returns>the report content items</returns>
        IEnumerable<IReportContent> GetReportContentItems();
    }
}
