/*
 * Holds the shared input and helpers for building chart points for one sample. The abstract
 * builder keeps processor data, a transform matrix, the group's replicate values and a sample
 * name, and gives subclasses a label formatter and a point factory. Subclasses produce the actual
 * chart and report points. ReplicateValue records one replicate's position, container and values,
 * or marks it as flagged. SampleGroup gathers point sources under one integer sample type.
 */
using System.Collections.Generic;

using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.Types;

namespace Charting
{
    abstract class ChartDataBuilderBase : IChartSeriesPointSource
    {
        readonly IProcessorData fProcessorData;
        readonly TransformMatrixData fMatrix;
        /// <summary>
        /// Stored exactly as passed in; the builder neither copies nor enumerates it itself.
        /// </summary>
        readonly IEnumerable<ReplicateValue> fGroupReplicates;
        readonly string fSampleName;
        
        protected ChartDataBuilderBase(IProcessorData processorData, TransformMatrixData matrix, 
            IEnumerable<ReplicateValue> groupReplicates, string sampleName)
        {
            fProcessorData = processorData;
            fMatrix = matrix;
            fGroupReplicates = groupReplicates;
            fSampleName = sampleName;
        }

        protected IProcessorData ProcessorData
        {
            get { return fProcessorData; }
        }

        protected TransformMatrixData TransformMatrixData
        {
            get { return fMatrix; }
        }

        protected IEnumerable<ReplicateValue> GroupReplicates
        {
            get { return fGroupReplicates; }
        }

        protected string SampleName
        {
            get { return fSampleName; }
        }

        /// <summary>
        /// Fills placeholders in order, for example "P (B2 replicate 1 of 3) = (0.5,1.2)" when rack
        /// mode drops the well text. The well text is placed directly before the batch text with no
        /// added separator.
        /// </summary>
        protected string FormatReplicateLabel(string parameterName, string wellString, string batchString, int xIndex,
            int yIndex, string xValueLabel, string yValueLabel)
        {
            // The well text is left out in rack presentation.
            var wellText = ProcessorData.Measurements.IsRack ? string.Empty : StringConcatenator2.JoinNoteText(wellString, ", ");
            return string.Format("{0} ({1}{2} replicate {3} of {4}) = ({5},{6})", 
                parameterName, wellText, batchString, xIndex, yIndex, xValueLabel, yValueLabel);
        }

        /// <summary>
        /// The container index is stored one-based, so a zero-based 0 becomes 1. The Specified flag
        /// is set so the index counts as present on the point.
        /// </summary>
        protected ChartTypeDataSeriesPoint CreateSeriesPoint(double x, double y, string id, string label, int containerIndex)
        {
            return new ChartTypeDataSeriesPoint
            {
                X = x,
                Y = y,
                Id = id,
                Label = label,
                ContainerIndex = containerIndex + 1,
                ContainerIndexSpecified = true
            };
        }

        public abstract IEnumerable<ChartTypeDataSeriesPoint> GetChartTypeSeriesPoints();

        public abstract IEnumerable<ReportChartSeriesPoint> GetReportChartSeriesPoints();
    }

    class ReplicateValue
    {
        readonly bool fIsFlagged;
        readonly int fZPositionIndex;
        readonly int fZContainerIndex;
        readonly double fInputValue;
        readonly double fOutputValue;

        public ReplicateValue(int zPositionIndex, int zContainerIndex, double inputValue, double outputValue)
        {
            fZPositionIndex = zPositionIndex;
            fZContainerIndex = zContainerIndex;
            fInputValue = inputValue;
            fOutputValue = outputValue;
        }

        /// <summary>
        /// A flagged replicate keeps its indexes but gets 0.0 for both values, so readers should
        /// check IsFlagged before using InputValue or OutputValue.
        /// </summary>
        public ReplicateValue(int zPositionIndex, int zContainerIndex) : this(zPositionIndex, zContainerIndex, 0.0, 0.0)
        {
            fIsFlagged = true;
        }

        public bool IsFlagged
        {
            get { return fIsFlagged; }
        }

        public int ZPositionIndex
        {
            get { return fZPositionIndex; }
        }

        public int ZContainerIndex
        {
            get { return fZContainerIndex; }
        }

        public double InputValue
        {
            get { return fInputValue; }
        }

        public double OutputValue
        {
            get { return fOutputValue; }
        }
    }

    class SampleGroup
    {
        readonly int fSampleType;
        /// <summary>
        /// Created once and never replaced; callers add point sources through the ChartSampleGroups
        /// property.
        /// </summary>
        readonly List<IChartSeriesPointSource> fChartSampleGroups = new List<IChartSeriesPointSource>();

        public SampleGroup(int sampleType)
        {
            fSampleType = sampleType;
        }

        public int SampleType
        {
            get { return fSampleType; }
        }

        public List<IChartSeriesPointSource> ChartSampleGroups
        {
            get { return fChartSampleGroups; }
        }
    }
}
