/*
 * Checks a parsed file against its embedded CRC32 value: a missing value gives a checksum-missing
 * result, a different computed value gives a failed result, and a match gives success. The
 * checksum is computed over text rebuilt from ParseResult.Lines up to the CRC region marker.
 */
using NormeRex.PlugIns.ImportMethod;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.ImportMethods.Custom.Dalsalixxponent
{
    internal class FileIntegrityValidator
    {
        private ParseResult ParseResult { get; }
        private IImportFile File { get; }
        public FileIntegrityValidator(ParseResult parseResult, IImportFile file)
        {
            this.ParseResult = parseResult ?? throw new System.ArgumentNullException(nameof(parseResult));
            File = file ?? throw new System.ArgumentNullException(nameof(file));
            if (string.IsNullOrEmpty(File.Path)) { throw new ArgumentException("The specified file is not valid."); }
        }

        public IFileIntegrityValidationResult Validate()
        {
            if (string.IsNullOrEmpty(ParseResult.CRC)) { return FileIntegrityValidationResult.CheckSumMissing(File.Path, "CRC32 checksum is missing"); }
            if (!ValidateCRC()) { return FileIntegrityValidationResult.Failed(File.Path, "Generated CRC32 checksum does not match the expected"); }
            return FileIntegrityValidationResult.Success(File.Path);
        }
        private bool ValidateCRC()
        {
            string contentWithoutCRC = GetContentWithoutCRC();
            string crc = GetActualCRC(contentWithoutCRC);
            return crc.Equals(ParseResult.CRC);
        }

        private string GetActualCRC(string fileContent)
        {
            Crc32Generator generator = new Crc32Generator();
            uint crc32 = generator.Get(fileContent);
            // Uppercase hex without leading zeros, e.g. 0x0A1B becomes "A1B"; the comparison with
            // the stored text is case-sensitive.
            return crc32.ToString("X");
        }

        private string GetContentWithoutCRC()
        {
            // Lines are joined with Environment.NewLine, and the trailing empty element adds one
            // final newline: lines a, b, -- CRC -- give "a" + NewLine + "b" + NewLine, so the hash
            // depends on Environment.NewLine.
            return string.Join(Environment.NewLine, EnumerateDataLines());
        }

        private IEnumerable<string> EnumerateDataLines()
        {
            return ParseResult.Lines.TakeWhile(IsNotCRCStart).Concat(new[] { "" });
        }

        private bool IsNotCRCStart(string line)
        {
            return !line.StartsWith(Constants.CRCRegionLine);
        }
    }
}
