/*
 * Reads a stream one text line at a time and splits each line into fields with CsvFormatter.
 * Disposing it disposes the StreamReader, which also closes the stream it wraps.
 */
using System;
using System.IO;
using NormeRex.Data;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex
{
    public class CSVFileReader : IDisposable
    {
        private StreamReader FileStreamReader { get; }

        public CSVFileReader(Stream fileStream)
        {
            if (fileStream == null)
            {
                throw new ArgumentNullException(nameof(fileStream));
            }

            FileStreamReader = new StreamReader(fileStream);
        }
        
        public string[] ReadLine() => CsvFormatter.ReadCsvToStrings(FileStreamReader.ReadLine());

        public void Dispose() => FileStreamReader.Dispose();
    }
}
