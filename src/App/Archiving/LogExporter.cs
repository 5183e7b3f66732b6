/*
 * Exports one security log to a CSV file in the target folder. It names the file from the tab
 * description and the cutoff text, then writes an optional header and every record that matches
 * the filter. Finally it stamps the file times and returns a LogFileInfo with the path and the
 * record count. The filter is built once per exporter and reused for each log it exports.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using NormeRex.PlugIns.IO;
using NormeRex.Security.Data.Interfaces;

namespace App.Archiving
{
    internal class LogExporter
    {
        private const string SecurityLogsFileExtension = ".csv";

        private readonly LogCleanupOptions _Settings;

        private readonly IFolder _TargetFolder;

        private readonly LogRecordFilter _Filter;

        public LogExporter(LogCleanupOptions settings, IFolder targetFolder)
        {
            _Settings = settings;
            _TargetFolder = targetFolder;

            _Filter = settings.CreateRecordFilter();
        }

        private LogCleanupOptions Settings
        {
            get { return _Settings; }
        }

        private IFolder TargetFolder
        {
            get { return _TargetFolder; }
        }

        private LogRecordFilter Filter
        {
            get { return _Filter; }
        }

        public async Task<LogFileInfo> ExportAsync(ISecurityLog securityLog, string tabDescription)
        {
            var reportFile = this.GetReportFile(this.TargetFolder, tabDescription, this.Settings);

            var records = securityLog.EnumerateRecords(this.Filter);

            await this.ExportHeaderAndRecords(records, reportFile);

            this.SetFileDate(reportFile);

            // The count is read from the record collection after the collection has been written
            // out.
            var reportLogCount = records.Count;

            var result = new LogFileInfo(tabDescription, reportFile.Path, reportLogCount);

            return result;
        }

        private void SetFileDate(IFile file)
        {
            var fileDate = GetExportFileDate();

            file.SetCreationTime(fileDate);
            file.SetLastWriteTime(fileDate);
        }

        private static DateTime GetExportFileDate()
        {
            var dateTime = DateTime.Now;
            // An odd second gets one second added, so the stamped second is always even: second 7
            // becomes 8 and second 6 stays 6. Sub-second parts are kept.
            return dateTime.Second % 2 > 0 ? dateTime.AddSeconds(1) : dateTime;
        }

        private async Task ExportHeaderAndRecords(IExportableRecordCollection records, IFile file)
        {
            using (var writer = file.CreateText())
            {
                // A missing or empty header writes no header line, so the file then starts with
                // the first record.
                var header = records.Header?.ToCSV();

                if (!string.IsNullOrEmpty(header))
                    await writer.WriteLineAsync(header);

                foreach (var record in records)
                    await writer.WriteLineAsync(record.ToCSV());

                await writer.FlushAsync();
            }
        }

        private IFile GetReportFile(IFolder targetFolder, string tabDescription, LogCleanupOptions settings)
        {
            // For a tab described as Audit in end-date mode, this gives a name like "Audit through
            // to yy-MM-dd" filled in with the end date.
            var reportName = $"{tabDescription} through to {settings.FormatCutoffDate()}";

            var reportFile = targetFolder.GetFile(reportName + SecurityLogsFileExtension);

            return reportFile;
        }
    }
}
