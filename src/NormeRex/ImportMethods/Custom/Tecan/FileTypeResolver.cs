/*
 * Classifies a worksheet by finding the first row that starts with the application label and
 * comparing the text after its colon with two known application names. A missing row, an empty
 * value or any other name yields Unknown.
 */
using System.Linq;
using Aspose.Cells;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal class FileTypeResolver : WorkbookReaderBase
    {
        private const string ApplicationHeader = "Application:";
        private const string IControlFileHeader = "Tecan i-control";
        private const string SparkFileHeader = "SparkControl";

        public FileTypeResolver(Worksheet worksheet)
            : base(worksheet)
        {
        }

        public TecanFileType Resolve()
        {
            // Only a non-negative row index counts as found.
            int applicationRow = FindRowStartWith(ApplicationHeader);
            
            if (applicationRow > -1)
            {
                return RecognizeApplicationType(applicationRow);
            }

            return TecanFileType.Unknown;
        }

        private TecanFileType RecognizeApplicationType(int applicationRow)
        {
            // The text is split at every colon, so only the piece between the first and second
            // colon is compared. For example, "Application: Tecan i-control" gives "Tecan
            // i-control" after trimming.
            var split = GetStringValue(applicationRow, 0).Split(':');

            if (string.IsNullOrEmpty(split.ElementAtOrDefault(1)))
            {
                return TecanFileType.Unknown;
            }

            var application = split[1].Trim();
            switch (application)
            {
                case IControlFileHeader:
                  return TecanFileType.IControl;
                case SparkFileHeader:
                  return TecanFileType.Spark;
                default:
                    return TecanFileType.Unknown;
            }
        }
    }
}
