/*
 * Writes an analysis's calculation logs to up to three files: the whole log serialized as XML next
 * to the report, a formatted log filtered at the caller's level, and a formatted error log, the
 * last two at paths taken from the automation parameters. SaveCalculationLogs is the single entry
 * point, and every file goes through SaveContent. SaveContent skips empty content or paths, and it
 * logs a failed write rather than rethrowing it, so the later files are still attempted. The
 * filter and formatter are created on first use and then reused for every later call.
 */
using System;
using System.IO;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.CalculationLogging;
using NormeRex.PlugIns;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;

namespace Helpers
{
    internal class CalculationLogSaver
    {
        private readonly IContentSaver _contentSaver;
        private readonly IAnalysisAutomationParameters _analysisAutomationParameters;
        private readonly ILog _log;

        private readonly Lazy<CalculationLogsFilter> _logsFilter =
            new Lazy<CalculationLogsFilter>(() => new CalculationLogsFilter());

        private readonly Lazy<CalculationLogsFormatter> _logsFormatter =
            new Lazy<CalculationLogsFormatter>(() => new CalculationLogsFormatter());

        public CalculationLogSaver(IContentSaver contentSaver, ILog log,
            IAnalysisAutomationParameters analysisAutomationParameters)
        {
            var e = contentSaver;
            if (e == null)
            {
                throw new ArgumentNullException(nameof(contentSaver));
            }

            _contentSaver = e;

            _log =
                log ?? throw new ArgumentNullException(nameof(log));

            // No null check here: when the parameters are null, both filtered logs get a null path
            // through the null-conditional access and are skipped, leaving only the XML log.
            _analysisAutomationParameters = analysisAutomationParameters;
        }

        private CalculationLogsFilter LogsFilter
        {
            get { return _logsFilter.Value; }
        }

        private CalculationLogsFormatter LogsFormatter
        {
            get { return _logsFormatter.Value; }
        }

        private IContentSaver ContentSaver
        {
            get
            {
                return _contentSaver;
            }
        }

        private IAnalysisAutomationParameters AnalysisAutomationParameters
        {
            get
            {
                return _analysisAutomationParameters;
            }
        }

        private ILog Logger
        {
            get
            {
                return _log;
            }
        }

        public void SaveCalculationLogs(CalculationLogs calculationLogs, string reportPath,
            CalculationLogLevel logLevel)
        {
            // A null log set writes nothing and emits no debug message.
            if (calculationLogs == null)
            {
                return;
            }

            Logger.Debug("Saving analysis calculation and error logs.", NullExceptionHolder.Value);

            // The XML log ignores logLevel and holds the full, unfiltered log set.
            SaveXmlLog(calculationLogs, reportPath);
            SaveCalculationLog(calculationLogs, logLevel);
            SaveErrorLog(calculationLogs);
        }

        private void SaveXmlLog(CalculationLogs calculationLogs,
            string reportPath)
        {
            var d = ModelSerializer.SerializeToString(calculationLogs);
            SaveBesideReport(d, ".calculationLog.xml", reportPath);
        }

        private void SaveCalculationLog(CalculationLogs calculationLogs, CalculationLogLevel level)
        {
            SaveFilteredLog(calculationLogs,
                AnalysisAutomationParameters
                    ?.CalculationLogSavePath, level);
        }

        private void SaveErrorLog(CalculationLogs calculationLogs)
        {
            // The error log is always filtered at Error, whatever level the caller passed for the
            // calculation log.
            SaveFilteredLog(calculationLogs, AnalysisAutomationParameters?.ErrorLogSavePath,
                CalculationLogLevel.Error);
        }

        private void SaveFilteredLog(CalculationLogs calculationLogs, string filePath,
            CalculationLogLevel level)
        {
            // An unset path for either filtered log means that file is skipped before any
            // filtering or formatting happens.
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            var d = LogsFilter.Filter(calculationLogs, level);

            // A null or empty filtered list returns here, so no empty log file is written.
            if (d.Logs?.Any() != true)
            {
                return;
            }

            var e = LogsFormatter.Format(d);

            SaveContent(e, filePath);
        }

        private void SaveBesideReport(string content, string suffix,
            string reportPath)
        {
            SaveContent(content, GetLogFilePath(reportPath, suffix));
        }

        /// <summary>
        /// For example, "C:\out\run.report.xml" with ".calculationLog.xml" gives
        /// "C:\out\run.calculationLog.xml". If the name lacks ".report.xml", the suffix replaces
        /// its extension.
        /// </summary>
        private string GetLogFilePath(string reportPath, string suffix)
        {
            // GetDirectoryName yields null for a root path, and an empty folder makes Path.Combine
            // return just the file name.
            var folder = Path.GetDirectoryName(reportPath) ?? "";

            var reportName = Path.GetFileName(reportPath);
            var fileName =
                reportName.Replace(".report.xml", suffix);
            // Replace leaves the name unchanged when the marker is absent; because it is
            // case-sensitive, "RUN.REPORT.XML" also falls back here and becomes "RUN.REPORT" plus
            // the suffix.
            if (fileName == reportName)
            {
                fileName = Path.GetFileNameWithoutExtension(reportName) + suffix;
            }

            return Path.Combine(folder, fileName);
        }

        private void SaveContent(string content, string filePath)
        {
            // Nothing is written or logged when the content or path is empty.
            if (string.IsNullOrEmpty(content) || string.IsNullOrEmpty(filePath))
            {
                return;
            }

            // Only exceptions from the write itself are caught; a serialization error in
            // SaveXmlLog or a path error in GetLogFilePath still reaches the caller.
            try
            {
                ContentSaver.Save(content, filePath);
                Logger.Debug("Log " + filePath + " saved.", NullExceptionHolder.Value);
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to save analysis log.", ex);
            }
        }
    }
}
