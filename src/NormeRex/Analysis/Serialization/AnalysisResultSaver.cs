/*
 * Writes the parts of an analysis result to files in the report's folder, choosing which parts by
 * a flags option. The constructor registers one save action per single flag in a dictionary. Save
 * checks that the report folder exists and then runs each registered action whose flag is set in
 * the option. Every action builds its file names from the folder and prefix held by one
 * ReportPathInfo. Calculation logs go to a CalculationLogSaver that shares the same content saver
 * and gets its level from the analysis's CalculationsLog setting. Outside that log saver, write
 * failures are not caught here and reach the caller of Save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Helpers;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.LayoutRendering;
using NormeRex.PlugIns;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using ReportImage = NormeRex.Data.Report.ReportImage;

namespace NormeRex.Analysis.Serialization
{
    public class AnalysisResultSaver
    {
        private const string MatrixFileSuffix = ".matrix.txt";

        private readonly MatrixTransformAnalysis _mta;
        private readonly IContentSaver _contentSaver;
        private readonly CalculationLogSaver _analysisLogsSaver;

        /// <summary>
        /// Keyed by single flags; Add throws on a duplicate key, so each option can be registered
        /// only once.
        /// </summary>
        private Dictionary<SaveOutputOption, SaveAction> _saveActions =
            new Dictionary<SaveOutputOption, SaveAction>();

        public AnalysisResultSaver(MatrixTransformAnalysis mta,
            IContentSaver contentSaver, ILog log,
            IAnalysisAutomationParameters analysisAutomationParameters)
        {
            var e = mta;
            if (e == null)
            {
                throw new ArgumentNullException(nameof(mta));
            }

            _mta = e;

            _contentSaver =
                contentSaver ??
                    throw new ArgumentNullException(nameof(contentSaver));

            // The log is not checked here, but CalculationLogSaver throws for a null log, so this
            // constructor does as well.
            _analysisLogsSaver =
                new CalculationLogSaver(ContentSaver, log, analysisAutomationParameters);

            InitializeSaveActions();
        }

        private delegate void SaveAction(AnalysisResult result, ReportPathInfo saveTarget);

        private MatrixTransformAnalysis MTA
        {
            get
            {
                return _mta;
            }
        }

        private IContentSaver ContentSaver
        {
            get
            {
                return _contentSaver;
            }
        }

        private CalculationLogSaver AnalysisLogsSaver
        {
            get
            {
                return _analysisLogsSaver;
            }
        }

        private void InitializeSaveActions()
        {
            _saveActions.Add(SaveOutputOption.Report, SaveReport);
            _saveActions.Add(SaveOutputOption.Charts, SaveCharts);
            _saveActions.Add(SaveOutputOption.CalculatedMatrices, SaveCalculatedMatrices);
            _saveActions.Add(SaveOutputOption.EvaluationResult, SaveEvaluationResult);
            _saveActions.Add(SaveOutputOption.CalculationLog, SaveCalculationLog);
        }

        public void Save(AnalysisResult result, string outputReportFilePath,
            SaveOutputOption outputOptions = SaveOutputOption.All)
        {
            // The path is wrapped once, and its Folder, Prefix and ReportPath are shared by every
            // action below.
            var d = new ReportPathInfo(outputReportFilePath);

            // The folder check comes before the None check, so a missing folder throws even when
            // nothing would be saved.
            if (!Directory.Exists(d.Folder))
            {
                throw new DirectoryNotFoundException("Can not find directory " +
                    d.Folder + ".");
            }

            if (outputOptions == SaveOutputOption.None)
            {
                return;
            }

            // For example, Report | Charts runs SaveReport and SaveCharts only, while All runs
            // every entry whose flag it includes.
            foreach (var kvp in _saveActions.Where(item => outputOptions.HasFlag(item.Key)))
            {
                kvp.Value(result, d);
            }
        }

        private void SaveCalculatedMatrices(AnalysisResult result,
            ReportPathInfo saveTarget)
        {
            var d = GetMatrixFilePath(saveTarget);
            ContentSaver.Save(result.FormattedPmc, d);
        }

        private string GetMatrixFilePath(ReportPathInfo saveTarget)
        {
            return Path.Combine(saveTarget.Folder,
                saveTarget.Prefix + MatrixFileSuffix);
        }

        private void SaveReportImages(AnalysisResult result,
            ReportPathInfo saveTarget)
        {
            foreach (var image in result.Images)
            {
                var imagePaths = GetImagePaths(saveTarget, image);

                SaveBytes(image.Bitmap, imagePaths.BitmapPath);
                SaveBytes(image.Vector, imagePaths.VectorPath);
            }
        }

        private void SaveReportXml(AnalysisResult result,
            ReportPathInfo saveTarget)
        {
            var d = ModelSerializer.SerializeToString(result.Report);

            foreach (var image in result.Images)
            {
                var imagePaths = GetImagePaths(saveTarget, image);

                // Each image's placeholder keys in the serialized report are replaced with the
                // bare file names of its saved files. Because both methods build the names through
                // GetImagePaths, the XML names match the files SaveReportImages writes.
                d = d.Replace(image.BitmapKey, Path.GetFileName(imagePaths.BitmapPath))
                    .Replace(image.VectorKey, Path.GetFileName(imagePaths.VectorPath));
            }

            ContentSaver.Save(d, saveTarget.ReportPath);
        }

        private void SaveBytes(byte[] content, string filePath)
        {
            // The stream is disposed in the finally block even when Write throws.
            var stream = ContentSaver.OpenWriteStream(filePath);
            try
            {
                stream.Write(content, 0, content.Length);
                stream.Flush();
            }
            finally
            {
                stream?.Dispose();
            }
        }

        private LayoutImagePaths GetImagePaths(ReportPathInfo saveTarget, ReportImage image)
        {
            return LayoutImagePaths.Generate(
                saveTarget.Folder,
                saveTarget.Prefix + "." + image.Id);
        }

        private void SaveEvaluationResult(AnalysisResult result,
            ReportPathInfo saveTarget)
        {
            var d = GetEvaluationResultFilePath(saveTarget);

            // The results are serialized and read back first, so a result that cannot round-trip
            // throws before its file is written.
            CheckEvaluationResultsSerialization(result);
            ContentSaver.Save(result.EvaluationResults, d);
        }

        private string GetEvaluationResultFilePath(ReportPathInfo saveTarget)
        {
            var d = saveTarget.Prefix + ".evaluationresult.xml";

            return Path.Combine(saveTarget.Folder, d);
        }

        private void CheckEvaluationResultsSerialization(AnalysisResult analysisResult)
        {
            var serialized =
                ModelSerializer.SerializeToString(analysisResult.EvaluationResults);
            ModelSerializer.DeserializeString<EvaluationResults>(serialized);
        }

        private void SaveReportCharts(AnalysisResult analysisResult,
            ReportPathInfo saveTarget)
        {
            foreach (var chart in analysisResult.ReportCharts)
            {
                // Report charts get a "Content" prefix before the shared chart-file naming is
                // applied.
                var chartName = "Content" + chart.Name;
                var filePath = GetChartFilePath(saveTarget, chartName);

                ContentSaver.Save(chart.Item, filePath);
            }
        }

        private void SaveTransformCharts(AnalysisResult analysisResult,
            ReportPathInfo saveTarget)
        {
            // The counter starts at 1 and is incremented before use, so the first transform chart
            // is named from "Chart2", the second from "Chart3", and so on.
            int d = 1;
            foreach (var e in analysisResult.TransformCharts)
            {
                d++;

                var chartName = ChartHelpers.GenerateChartName(string.Format("Chart{0}", d), e.TransformNum, e.ContainerNum);
                var filePath = GetChartFilePath(saveTarget, chartName);

                ContentSaver.Save(e.AnalysisControl, filePath);
            }
        }

        private string GetChartFilePath(ReportPathInfo saveTarget, string chartName)
        {
            var fileName = ChartHelpers.GenerateChartFileName(saveTarget.Prefix, chartName);
            return Path.Combine(saveTarget.Folder, fileName);
        }

        /// <summary>
        /// If CalculationsLog is not specified, the level defaults to Low (the Summary level). An unknown enum value
        /// throws.
        /// </summary>
        private CalculationLogLevel GetCalculationLogLevel()
        {
            if (!MTA.CalculationsLogSpecified)
            {
                return CalculationLogLevel.Summary;
            }

            // Maps the analysis setting onto the log saver's levels: All becomes Detailed and Low
            // becomes Summary.
            switch (MTA.CalculationsLog)
            {
                case MatrixTransformAnalysisCalculationsLog.None:
                    return CalculationLogLevel.None;
                case MatrixTransformAnalysisCalculationsLog.All:
                    return CalculationLogLevel.Detailed;
                case MatrixTransformAnalysisCalculationsLog.Low:
                    return CalculationLogLevel.Summary;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void SaveReport(AnalysisResult result,
            ReportPathInfo saveTarget)
        {
            // Images are written before the XML, so if an image write throws, the report XML is
            // not saved.
            SaveReportImages(result, saveTarget);
            SaveReportXml(result, saveTarget);
        }

        private void SaveCharts(AnalysisResult result,
            ReportPathInfo saveTarget)
        {
            SaveReportCharts(result, saveTarget);
            SaveTransformCharts(result, saveTarget);
        }

        private void SaveCalculationLog(AnalysisResult result,
            ReportPathInfo saveTarget)
        {
            // The report path is passed so the XML log is written beside the report, and the level
            // is read from the analysis on each call.
            AnalysisLogsSaver.SaveCalculationLogs(result.CalculationLogs,
                saveTarget.ReportPath, GetCalculationLogLevel());
        }
    }
}
