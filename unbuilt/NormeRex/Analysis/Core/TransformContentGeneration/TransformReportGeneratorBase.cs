/*
 * Base class for transform report generators. Generate packs the transform index together with the
 * derived class's report contents and analysis controls, and drops null entries from both.
 * GetChartAxisData builds per-container chart settings from the transform's chart settings. It
 * falls back to overridable defaults of a logarithmic X axis, a linear Y axis and the titles X and
 * Y, then passes the result to ApplyChartAxisDataMacros, which subclasses can override.
 */
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Analysis.Core.TransformContentGeneration.Generators;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Analysis.Core.TransformContentGeneration
{
    internal abstract class TransformReportGeneratorBase<T> : ITransformReportGenerator
    {
        protected TransformReportGeneratorContext<T> Context { get; }

        protected virtual string DefaultXAxisTitle => "X";

        protected virtual string DefaultYAxisTitle => "Y";

        protected virtual ChartAxisType DefaultXAxisType => ChartAxisType.Logarithmic;

        protected virtual ChartAxisType DefaultYAxisType => ChartAxisType.Linear;

        protected TransformReportGeneratorBase(TransformReportGeneratorContext<T> context)
        {
            Context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public TransformReportContent Generate(string analysisChartId)
        {
            return new TransformReportContent(
                Context.ZTransformIndex,
                GetReportContent().Where(x => x != null).ToArray(),
                GetAnalysisControls(analysisChartId).Where(x => x != null).ToArray());
        }

        protected ChartAxisData GetChartAxisData(int zContainerIndex)
        {
            // Context.ChartSettings must be non-null here, so the transform settings have to
            // implement IChartSettings.
            var outputMatrix = Context.TransformMatrixData.OutputMatrix;
            var chartAxisData = new ChartAxisData
            {
                XAxisType = Context.ChartSettings.XAxisTypeSpecified ? Context.ChartSettings.XAxisType : DefaultXAxisType,
                YAxisType = Context.ChartSettings.YAxisTypeSpecified ? Context.ChartSettings.YAxisType : DefaultYAxisType,
                XAxisTitle = Context.ChartSettings.XAxisTitle,
                YAxisTitle = Context.ChartSettings.YAxisTitle,
                Units = outputMatrix.GetUnits(-1),
                ChartTitle = Context.ChartSettings.ChartTitle,
            };

            if (string.IsNullOrEmpty(chartAxisData.XAxisTitle))
                chartAxisData.XAxisTitle = DefaultXAxisTitle;

            if (string.IsNullOrEmpty(chartAxisData.YAxisTitle))
                chartAxisData.YAxisTitle = DefaultYAxisTitle;

            // Units from the output matrix are appended to the X title; e.g. the default title X
            // with units nM becomes X (nM). Null or empty units leave the title unchanged.
            if (!string.IsNullOrEmpty(chartAxisData.Units))
                chartAxisData.XAxisTitle = chartAxisData.XAxisTitle + " (" + chartAxisData.Units + ")";

            // Macros run after the defaults and units are in place, so they also see the appended
            // units text.
            ApplyChartAxisDataMacros(chartAxisData, zContainerIndex);

            return chartAxisData;
        }

        /// <summary>
        /// The default replaces macros in the three titles with ApplyEmptyMacros and ignores the
        /// container index.
        /// </summary>
        protected virtual void ApplyChartAxisDataMacros(ChartAxisData chartAxisData, int zContainerIndex)
        {
            chartAxisData.XAxisTitle = ReportElementMacrosHelper.ApplyEmptyMacros(chartAxisData.XAxisTitle);
            chartAxisData.YAxisTitle = ReportElementMacrosHelper.ApplyEmptyMacros(chartAxisData.YAxisTitle);
            chartAxisData.ChartTitle = ReportElementMacrosHelper.ApplyEmptyMacros(chartAxisData.ChartTitle);
        }

        protected abstract IEnumerable<IReportContent> GetReportContent();

        protected abstract IEnumerable<AnalysisControl> GetAnalysisControls(string id);
    }
}
