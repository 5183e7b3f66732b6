/*
 * Renders a report's layout as an image and logs the layout size settings. GetRenderSettings turns
 * a plate number into the layout's container index and pairs it with a fixed render style sized
 * from the report. LogSettings writes the lines that GetMessages builds.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Charting;
using NormeRex.Data.Layout;
using NormeRex.PlugIns;
using NormeRex.PlugIns.LayoutRendering;
using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Analysis.Core.Generators
{
    public class LayoutGenerator : ReportImageItemGeneratorBase
    {
        /// <summary>
        /// Kept as the concrete LayoutReport so that GetRenderStyle and GetMessages can read its
        /// size fields.
        /// </summary>
        private readonly LayoutReport _layoutReport;

        public LayoutGenerator(IGeneratorContext generatorContext, LayoutReport reportLayout)
            : base(generatorContext, reportLayout, false)
        {
            _layoutReport = reportLayout ?? throw new ArgumentNullException(nameof(reportLayout));
        }

        protected override RenderSettings GetRenderSettings(int zContainerNum)
        {
            // The argument is a plate index, and the layout converts it to the container index
            // that RenderSettings.Layout receives.
            int layoutIndex = GeneratorContext.GetLayout().GetContainerIndexByPlateIndex(zContainerNum);

            return RenderSettings.Layout(GeneratorContext.GetLayout(), layoutIndex, GetRenderStyle());
        }

        private RenderStyle GetRenderStyle()
        {
            return new RenderStyle(ReportHelpers.GetImageSize(_layoutReport))
            {
                LayoutBorderThickness = 1,
                TransparentBackground = false,
                ShouldDrawLegend = true,
                ShouldTrimImage = true,
                UsePositionHeaders = true
            };
        }

        protected override void LogSettings()
        {
            // Each message is written at Summary level through the logger that LogSummary returns.
            var logger = LogSummary("Layout Settings");

            foreach (string setting in GetMessages())
                logger.Write(setting, CalculationLogLevel.Summary);
        }

        private IEnumerable<string> GetMessages()
        {
            // If Size was not specified, the line reads "Layout size: Calculated" whatever the
            // Size field holds.
            string msg = $"Layout size: {(_layoutReport.SizeSpecified ? _layoutReport.Size : LayoutSize.Calculated)}";
            yield return msg;

            // Units, width and height are listed only for a Custom size.
            if (_layoutReport.Size == LayoutSize.Custom)
            {
                msg = $"Size units: {_layoutReport.SizeCustomUnits}";
                yield return msg;

                msg = $"Width: {_layoutReport.SizeCustomWidth}";
                yield return msg;

                msg = $"Height: {_layoutReport.SizeCustomHeight}";
                yield return msg;
            }
        }
    }
}
