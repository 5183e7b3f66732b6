/*
 * Turns a report item into one image entry. GeneratePrivate validates the item, logs the settings
 * and asks the subclass for render settings. It renders them twice through the layout renderer,
 * once as PNG and once as EMF, then yields an ImageData whose sheet name and title have the
 * container-number macros applied. When validation fails it yields an error image instead and
 * stops. Subclasses supply the render settings and the settings logging, and may override
 * Validate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Analysis.Core.Transforms;
using NormeRex.Analysis.Transforms;
using NormeRex.PlugIns;
using NormeRex.PlugIns.LayoutRendering;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using ReportImage = NormeRex.Data.Report.ReportImage;

namespace NormeRex.Analysis.Core.Generators.GeneratorBases
{
    public abstract partial class ReportImageItemGeneratorBase : ReportItemGeneratorBase
    {
        protected ReportImageItemGeneratorBase(IGeneratorContext generatorContext, ReportItemBase reportItem, bool evaluateIfExcluded) : base(generatorContext, reportItem, evaluateIfExcluded)
        {
        }

        /// <summary>
        /// As an iterator, none of this runs, including setting ZContainerNum, until the result is
        /// enumerated.
        /// </summary>
        protected override IEnumerable<ITableData> GeneratePrivate(int zContainerNum)
        {
            ZContainerNum = zContainerNum;
            if (!Validate(out var errorMessage))
            {
                LogError(errorMessage);
                yield return TableData.CreateErrorImage(ReportItem.Id, errorMessage);
                yield break;
            }

            LogSettings();

            var image = GenerateReportImage(zContainerNum);

            yield return new ImageData
            {
                Id = GetReportItemId(zContainerNum),
                SheetName = ReportElementMacrosHelper.ApplyMacros(ReportItem.SheetName, zContainerNum),
                Title = ReportElementMacrosHelper.ApplyMacros(ReportItem.Title, zContainerNum),
                Image = image
            };
        }

        /// <summary>
        /// Yields one empty ImageData carrying the same item id that GeneratePrivate would use for
        /// this container.
        /// </summary>
        protected override IEnumerable<ITableData> GenerateEmptyPrivate(int zContainerNum)
        {
            yield return TableData.CreateEmpty<ImageData>(GetReportItemId(zContainerNum));
        }

        private ReportImage GenerateReportImage(int zContainerNum)
        {
            // Settings are fetched once and shared by both renderings, so the PNG and EMF come
            // from the same input.
            var settings = GetRenderSettings(zContainerNum);

            var id = GetReportImageId(zContainerNum);

            var plotPng = GeneratePngData(settings);
            var plotSvg = GenerateSvgData(settings);

            return new ReportImage(id, plotPng, plotSvg);
        }

        private string GetReportImageId(int zContainerNum)
        {
            // For item id "chart1" in container 2 this gives "chart1-2-img".
            return $"{ReportItem.Id}-{zContainerNum}-img";
        }

        /// <summary>
        /// The default accepts every item. An override that returns false with a message makes
        /// GeneratePrivate log that message and yield an error image.
        /// </summary>
        protected virtual bool Validate(out string errorMessage)
        {
            errorMessage = null;
            return true;
        }

        private byte[] GeneratePngData(RenderSettings renderSettings)
        {
            return GenerateImageData(AnalysisDependencies.LayoutRenderer.WriteAsPng, renderSettings);
        }

        /// <summary>
        /// The vector form of the image, as the layout renderer writes it (EMF).
        /// </summary>
        private byte[] GenerateSvgData(RenderSettings renderSettings)
        {
            return GenerateImageData(AnalysisDependencies.LayoutRenderer.WriteAsEmf, renderSettings);
        }

        private byte[] GenerateImageData(Action<Stream, RenderSettings> renderFunc, RenderSettings renderSettings)
        {
            // Each rendering writes into its own stream, and the bytes are copied out with ToArray
            // before the stream is disposed.
            using (var outputStream = new MemoryStream())
            {
                renderFunc(outputStream, renderSettings);
                return outputStream.ToArray();
            }
        }

        protected abstract void LogSettings();

        protected abstract RenderSettings GetRenderSettings(int zContainerNum);
    }
}
