/*
 * Wraps one log file in a protected folder together with its master entry, whose Checksum tracks
 * the file's whole text. Append writes a line and then rehashes the text read back. IsValid
 * compares the stored checksum with a fresh hash of the file.
 */
using System;
using System.IO;
using System.Text;
using NormeRex.PlugIns.IO;
using NormeRex.Security.Data.Models;
using NormeRex.Security.Logs;

namespace App
{
    internal class ProtectedLogFile
    {
        private readonly IProtectedFolder _protectedFolder;
        private readonly LogMasterLog _log;
        private readonly string _filePath;

        public ProtectedLogFile(IProtectedFolder protectedFolder, LogMasterLog log, string filePath)
        {
            _protectedFolder = protectedFolder ?? throw new ArgumentNullException(nameof(protectedFolder));
            _log = log;
            _filePath = filePath;
        }

        private IProtectedFolder ProtectedFolder => _protectedFolder;

        private LogMasterLog Log => _log;

        public string FilePath => _filePath;

        public bool IsValid()
        {
            if (Log == null)
            {
                return false;
            }

            string filePath = FilePath;

            // A missing file fails. An empty file passes only while the entry's checksum is also
            // empty.
            return ProtectedFolder.FileExists(filePath) && LogHashing.IsValid(ReadText(), Log.Checksum);
        }

        public void Append(string text)
        {
            string path = FilePath;
            ProtectedFolder.Execute(AppendLine, path, text);
            // The checksum covers the whole file, not just the new line, so it must be recomputed
            // after every append; only the in-memory entry changes here.
            UpdateChecksum();
        }

        private void UpdateChecksum()
        {
            var text = ReadText();

            // After an append the file holds at least one line, so empty text means the write did
            // not land.
            if (string.IsNullOrEmpty(text))
            {
                throw new InconsistentLogConfigurationException("Log record was not added.", FilePath, null);
            }

            Log.Checksum = LogHashing.ComputeChecksum(text);
        }

        public string ReadText()
        {
            return ProtectedFolder.ReadText(FilePath);
        }

        private void AppendLine(string path, string text)
        {
            // Each record is written in UTF-16 and ends with the platform newline.
            File.AppendAllText(path, text + Environment.NewLine, Encoding.Unicode);
        }
    }
}
