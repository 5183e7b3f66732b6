using System.Collections.Generic;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using static NormeRex.Data.Layout.LayoutDetails;

namespace NormeRex.Data.Persistence
{
    /// <summary>
    /// The protocol and the measurements that evaluation results were evaluated on.
    /// </summary>
    public static class EvaluationResultsDataExtensions
    {
        public static assay GetAssay(this EvaluationResults evaluationResults)
        {
            return evaluationResults.Assay;
        }

        /// <summary>
        /// The measurements parsed from the results' pad text on the layout, the given points flagged.
        /// </summary>
        public static Containers<double> GetContainers(this EvaluationResults evaluationResults, SupportedMeasurements supportedMeasurements,
            NormeRex.Data.Layout.LayoutDetails.Layout layout, List<DataPointReference> flaggedDataPoints)
        {
            return evaluationResults.RawData.Parse(supportedMeasurements, (BaseLayout)layout, flaggedDataPoints);
        }
    }
}
