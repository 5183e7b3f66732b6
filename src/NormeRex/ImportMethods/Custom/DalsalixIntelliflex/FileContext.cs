/*
 * Checks that an import file exists and ends in the CSV extension, then opens it and holds a
 * CSVFileReader over it until disposed. Dispose and the finalizer both release that reader, and
 * any exception raised while releasing it is swallowed.
 */
using System;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Utility;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex
{
    internal class FileContext : IDisposable
    {
        private IImportFile File { get; }
        
        public CSVFileReader CSVFileReader { get; }

        public FileContext(IImportFile file)
        {
            File = file ?? throw new ArgumentNullException(nameof(file));

            if (!ValidateFile(file))
            {
                throw new ArgumentException("The specified file is not valid.", nameof(file.Path));
            }

            CSVFileReader = new CSVFileReader(File.OpenRead());
        }

        /// <summary>
        /// EndsWith here is case-sensitive, so a path ending in ".CSV" fails the check.
        /// </summary>
        public static bool ValidateFile(IImportFile file) => file.Exists && file.Path.EndsWith(Utility.Constants.FileExtension);

        private void ReleaseUnmanagedResources()
        {
            try
            {
                // The null-conditional is needed because the finalizer still runs when the
                // constructor threw before the reader was assigned.
                CSVFileReader?.Dispose();
            }
            catch
            {
                // ignored
            }
        }
        
        public void Dispose()
        {
            ReleaseUnmanagedResources();
            GC.SuppressFinalize(this);
        }

        ~FileContext()
        {
            ReleaseUnmanagedResources();
        }
    }
}
