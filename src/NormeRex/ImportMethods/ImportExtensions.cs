using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods
{
    /// <summary>
    /// Extension method supporting import methods.
    /// </summary>
    public static class ImportExtensions
    {
        /// <summary>
        /// Obtains the multiplex state for this import context.
        /// </summary>
        /// <param name="context">
        /// The current import context.
        /// </param>
        /// <returns>
        /// True if the current import context is multiplex; otherwise false.
        /// </returns>
        public static bool IsMultiplex(this IImportContext context) =>
            context?.Measurements?.UsePlexContainers?? false;

        /// <summary>
        /// Gets default meta-data for the supplied <see cref="IImportFile"/>.
        /// </summary>
        /// <param name="importFile">
        /// A reference to the import file.
        /// </param>
        /// <returns>
        /// All of the default meta-data for the supplied <see cref="IImportFile"/>.
        /// </returns>
        public static IReadOnlyList<MetaData> GetDefaultMetaData(this IImportFile importFile)
        {
            // Dates use the short date format of the current culture, so the text changes with the
            // machine settings.
            return new MetaData[]
                   {
                       new MetaData("Data Filename",            "DataFilename",          importFile.Path),
                       new MetaData("Data Main Filename",       "DataMainFilename",      importFile.MainFileName),
                       new MetaData("Data File Created",        "DataFileCreated",       importFile.CreatedDate.ToShortDateString()),
                       new MetaData("Data File Last Modified",  "DataFileLastModified",  importFile.ModifiedDate.ToShortDateString()),
                   };
        }


        /// <summary>
        /// Reads the lines in a file using the supplied character encoding.
        /// </summary>
        /// <param name="file">
        /// The file to read lines from.
        /// </param>
        /// <param name="encoding">
        /// The encoding to use when reading the file.
        /// </param>
        /// <returns>
        /// A sequence of each lines in the file.
        /// Each string does not end in a newline character.
        /// </returns>
        public static IEnumerable<string> ReadLines(this IImportFile file, Encoding encoding = null)
        {
            // A null encoding falls back to UTF-8; StreamReader may still switch encoding when the
            // stream starts with a byte order mark.
            using (StreamReader sr = new StreamReader(file.OpenRead(), encoding ?? Encoding.UTF8))
            {
                // The reader is opened lazily, so the file is only opened once enumeration starts,
                // and it is disposed only when enumeration finishes or is disposed.
                while (!sr.EndOfStream)
                    yield return sr.ReadLine();
            }
        }

        /// <summary>
        /// Character limit on the raw text; the check runs after each appended line, so the result
        /// can exceed it by one line.
        /// </summary>
        const long MaxSizeOfImportString = 20000000;
        /// <summary>
        /// Gets the raw string for the contents of an <see cref="IImportFile"/>.
        /// This function will end when the <see cref="MaxSizeOfImportString"/> is reached.
        /// </summary>
        /// <param name="file">
        /// A reference to the file.
        /// </param>
        /// <returns>
        /// The contents of the file as text.
        /// </returns>
        public static string GetRaw(this IImportFile file)
        {
            StringBuilder builder = new StringBuilder();
            // No encoding is given, so StreamReader uses its UTF-8 default with byte order mark
            // detection.
            using (StreamReader reader = new StreamReader(file.OpenRead()))
            {
                while (!reader.EndOfStream)
                {
                    // AppendLine replaces each original line break with the environment newline
                    // and adds one after the last line, even if the file had none.
                    builder.AppendLine(reader.ReadLine());

                    // if the length of the string exceeds the maximum size, stop.
                    if (builder.Length > MaxSizeOfImportString)
                        break;
                }

                // A file that hits the limit is returned cut off with no sign that it was cut.
                return builder.ToString();
            }
        }
    }
}
