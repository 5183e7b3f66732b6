using System;
using System.Collections.Generic;
using NormeRex.Analysis.Serialization;

namespace NormeRex.AnalysisPlugins.PlateQC.Models
{
    /// <summary>
    /// Holds the finished statistics for one report; every member is set from outside after
    /// construction.
    /// </summary>
    public class StatisticReportInfo
    {
        public StatisticReportInfo()
        {
            
        }

        /// <summary>
        /// z containerNum
        /// </summary>
        public Int32 ZContainerNum { get; set; }
        /// <summary>
        /// z matrixNum
        /// </summary>
        public Int32 ZMatrixNum { get; set; }
        /// <summary>
        /// z difference
        /// </summary>
        public IReadOnlyList<DifferenceGroupTableRowInfo> Difference { get; set; }
        /// <summary>
        /// Container stats
        /// </summary>
        public SequenceStats ContainerStats { get; set; }

        /// <summary>
        /// items per row stats
        /// </summary>
        public IReadOnlyDictionary<Int32, SequenceStats> RowsStats { get; set; }

        /// <summary>
        /// items per col stats
        /// </summary>
        public IReadOnlyDictionary<Int32, SequenceStats> ColsStats { get; set; }
        /// <summary>
        /// excluded positions
        /// </summary>
        public IReadOnlyList<string> ExcludedPositions { get; set; }
        /// <summary>
        /// notes
        /// </summary>
        public string Notes { get; set; }
        /// <summary>
        /// thresholds
        /// </summary>
        public IReadOnlyDictionary<string, KeyValuePair<string, double>> ThresholdsStats { get; set; }
        /// <summary>
        /// heatmap bitmap image path
        /// </summary>
        public string HeatmapBitmapImagePath { get; set; }
        /// <summary>
        /// heatmap vector image path
        /// </summary>
        public string HeatmapVectorImagePath { get; set; }
    }
}
