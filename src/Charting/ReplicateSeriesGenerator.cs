/*
 * Turns replicate values into one chart point per container, for two kinds of chart. Both methods
 * group replicates by container index, in order of first appearance. For each group they take the
 * output of the first unflagged replicate and the mean input of the unflagged replicates. Points
 * are yielded lazily, as the caller enumerates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace Charting{
    class ReplicateSeriesGenerator: ChartDataBuilderBase{
        /// <summary>
        /// Used as significant figures for X but as decimal places for Y in the report points.
        /// </summary>
        const int SignificantFigureCount = 7;
        public ReplicateSeriesGenerator(IProcessorData processorData, TransformMatrixData transformMatrixData, IEnumerable<ReplicateValue> replicates, string sampleName) : base(processorData, transformMatrixData, replicates, sampleName){}
        public override IEnumerable<ChartTypeDataSeriesPoint> GetChartTypeSeriesPoints(){
            // If every replicate in a container is flagged, First throws InvalidOperationException
            // when enumeration reaches that container.
            foreach (var containerGroup in this.GroupReplicates.GroupBy(replicate => replicate.ZContainerIndex)){
                var containerIndex = containerGroup.Key;
                var containerName = this.ProcessorData.GetContainerName(containerIndex);
                // Takes the output value of the first unflagged replicate only; later unflagged
                // replicates in the group are ignored.
                var averageOutput = containerGroup.Where(replicate => !replicate.IsFlagged).First().OutputValue;
                var averageInput = containerGroup.Where(replicate => !replicate.IsFlagged).Select(replicate => replicate.InputValue).Average();
                // Includes flagged replicates too, so positions 1, 2 and 4 give "1,2,4".
                var nominalPositions = String.Join(",", containerGroup.Select(replicate => replicate.ZPositionIndex));
                // Builds a label shaped like "Sample [container] = (output,input)", passing an
                // empty string as the second argument to both formatters.
                var equation = String.Concat(new []{
                    this.SampleName,
                    " [",
                    containerName,
                    "] = (",
                    this.TransformMatrixData.FormatValueAsOutputMatrix(averageOutput, ""),
                    ",",
                    this.TransformMatrixData.FormatValueAsInputMatrix(averageInput, ""),
                    ")"
                });
                yield return this.CreateSeriesPoint(averageOutput, averageInput, nominalPositions, equation, containerGroup.Key);
            };
        }

        public override IEnumerable<ReportChartSeriesPoint> GetReportChartSeriesPoints(){
            foreach (var containerGroup in this.GroupReplicates.GroupBy(replicate => replicate.ZContainerIndex)){
                var averageOutput = containerGroup.Where(replicate => !replicate.IsFlagged).First().OutputValue;
                var averageInput = containerGroup.Where(replicate => !replicate.IsFlagged).Select(replicate => replicate.InputValue).Average();
                // Y is rounded to seven decimal places, so 0.123456789 becomes 0.1234568.
                yield return new ReportChartSeriesPoint(){X=DoubleFormattingTypes.SignificantFigures(averageOutput, SignificantFigureCount, CultureHolder.Culture), Y=Math.Round(averageInput, SignificantFigureCount)};
            };
        }
    }
}
