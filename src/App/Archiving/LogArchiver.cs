/*
 * Archives the security logs (the login log and the audit trail) into one zip file and can then
 * purge the archived records. ArchiveLogsAsync exports each log to a CSV file inside a nested
 * sandbox folder and generates a certificate for each CSV. It then compresses that sandbox into a
 * uniquely named zip in the request's target folder and writes a debug entry per CSV. Deletion
 * comes last, and only when requested. Both the export and the deletion walk the same log list, so
 * they cover the same logs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Data.Interfaces;

namespace App.Archiving
{
    internal class LogArchiver
    {
        private readonly ILogInLog _logInLog;
        private readonly IAuditTrail _auditTrail;
        private readonly ISandbox _sandbox;
        private readonly IFileCompression _fileCompression;
        private readonly ICertificateGenerator _certificateGenerator;
        private readonly ILog _log;
        private const string Extension = ".zip";

        /// <summary>
        /// Every dependency is required; a null argument throws ArgumentNullException before the
        /// instance is created.
        /// </summary>
        public LogArchiver(
            ILogInLog logInLog,
            IAuditTrail auditTrail,
            ISandbox sandbox,
            IFileCompression fileCompression,
            ICertificateGenerator certificateGenerator,
            ILog log)
        {
            if (logInLog == null)
            {
                throw new ArgumentNullException(nameof(logInLog));
            }

            _logInLog = logInLog;
            _auditTrail = auditTrail ?? throw new ArgumentNullException(nameof(auditTrail));
            _sandbox = sandbox ?? throw new ArgumentNullException(nameof(sandbox));
            _fileCompression = fileCompression ?? throw new ArgumentNullException(nameof(fileCompression));
            _certificateGenerator = certificateGenerator ?? throw new ArgumentNullException(nameof(certificateGenerator));
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        private ILogInLog LogInLog => _logInLog;
        private IAuditTrail AuditTrail => _auditTrail;
        private ISandbox Sandbox => _sandbox;
        private IFileCompression FileCompression => _fileCompression;
        private ICertificateGenerator CertificateGenerator => _certificateGenerator;
        public ILog Log => _log;

        public async Task<ArchiveReport> ArchiveLogsAsync(LogCleanupOptions request)
        {
            // The CSV files are written into this nested sandbox, and the whole sandbox is zipped
            // later, so everything exported lands in the archive. The using block disposes the
            // sandbox on success or on an exception.
            using (var nestedSandbox = this.Sandbox.CreateNested("Security archive"))
            {
                var csvInfos = await CreateCsvFiles(nestedSandbox, request);
                // Certificates are generated before compression runs, so they already exist when
                // the sandbox is zipped.
                CertificateCsvFiles(csvInfos);
                var archiveFile = CreateArchiveFile(request);
                CompressSandbox(nestedSandbox, archiveFile);
                LogCsvFiles(csvInfos);
                // Records are deleted only after export and compression have finished. An
                // exception in an earlier step skips the deletion, so the logs are left intact.
                if (request.DeleteArchivedLogs)
                {
                    DeleteArchivedLogs(request);
                }
                return new ArchiveReport(archiveFile, csvInfos);
            }
        }

        private async Task<LogFileInfo[]> CreateCsvFiles(IFolder folder, LogCleanupOptions request)
        {
            var exporter = new LogExporter(request, folder);
            // Both exports run at the same time. Task.WhenAll returns the results in input order,
            // so the array holds the login log first and the audit trail second.
            var csvInfos = await Task.WhenAll(
                this.GetSecurityLogComponents().Select(x => exporter.ExportAsync(x.Log, x.Name)));
            return csvInfos;
        }

        private void CertificateCsvFiles(LogFileInfo[] csvInfos)
        {
            foreach (var csvInfo in csvInfos)
            {
                this.CreateCsvFileCertificate(csvInfo.Path);
            }
        }

        private IFile CreateArchiveFile(LogCleanupOptions request)
        {
            var archiveFileName = this.GetArchiveFileName(request);
            return request.TargetFolder.GetUniqueFile(archiveFileName, Extension, true);
        }

        private void LogCsvFiles(LogFileInfo[] csvInfos)
        {
            foreach (var csvInfo in csvInfos)
            {
                this.LogArchived(csvInfo);
            }
        }

        private void LogArchived(LogFileInfo csvInfo)
        {
            this.Log.Debug(
                $"Archived {csvInfo.Name} CSV file '{csvInfo.Path}' with {csvInfo.RecordCount} records.",
                nameof(LogArchiver));
        }

        private void CreateCsvFileCertificate(string filePath)
        {
            this.CertificateGenerator.GenerateCertificate(filePath);
        }

        private void CompressSandbox(IFolder sandbox, IFile archiveFile)
        {
            this.FileCompression.Compress(sandbox, archiveFile);
        }

        private string GetArchiveFileName(LogCleanupOptions request)
        {
            // The cutoff date in the name comes from the same request whose filter later picks the
            // records to delete, so the file name describes what was removed.
            return "Logs archive through to " + ArchiveFilters.FormatCutoffDate(request);
        }

        private void DeleteArchivedLogs(LogCleanupOptions request)
        {
            // One filter is built and applied to each log in turn.
            var filter = ArchiveFilters.CreateRecordFilter(request);
            foreach (var (log, _) in this.GetSecurityLogComponents())
            {
                log.DeleteRecords(filter);
            }
        }

        /// <summary>
        /// Each enumeration yields the same two logs in a fixed order. This keeps the export and
        /// the deletion aligned and gives each CSV the name its log is reported under.
        /// </summary>
        private IEnumerable<(ISecurityLog Log, string Name)> GetSecurityLogComponents()
        {
            yield return (Log: this.LogInLog, Name: "login log");
            yield return (Log: this.AuditTrail, Name: "audit trail");
        }
    }
}
