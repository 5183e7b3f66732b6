using NormeRex.Data.Xml;

namespace NormeRex.Data.Analysis
{
    /// <summary>The chart a transform drew for one container (one-based transform and container numbers).</summary>
    public class AnalysisControlChartData
    {
        public AnalysisControlChartData(AnalysisControl analysisControl, int transformNum, int containerNum)
        {
            AnalysisControl = analysisControl;
            TransformNum = transformNum;
            ContainerNum = containerNum;
        }

        public AnalysisControl AnalysisControl { get; }
        public int TransformNum { get; }
        public int ContainerNum { get; }
    }
}
