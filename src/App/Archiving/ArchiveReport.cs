/*
 * Pairs the report file written by an archive run with the list of per-log results, and holds both
 * read-only after construction.
 */
using System.Collections.Generic;
using NormeRex.PlugIns.IO;

namespace App.Archiving
{
    internal class ArchiveReport
    {
        private readonly IFile _ReportFile;

        private readonly IReadOnlyList<LogFileInfo> _Logs;

        public ArchiveReport(IFile reportFile, IReadOnlyList<LogFileInfo> logs)
        {
            _ReportFile = reportFile;
            _Logs = logs;
        }

        public IFile ReportFile
        {
            get { return _ReportFile; }
        }

        public IReadOnlyList<LogFileInfo> Logs
        {
            get { return _Logs; }
        }
    }
}
