using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using QuavaRia;

namespace Manta2Integration
{
    /// <summary>
    /// Converts a raw data file of a partial plate (the readings of the template's used wells only, in the layout's position
    /// order) into the full plate the import script reads: the readings placed at the used positions of the plate layout to
    /// read, the unused wells left empty.
    /// </summary>
    public static class PartialPlateRawConversion
    {
        static readonly char[] Separators = { ' ', '\t', ',', ';', '\r', '\n' };

        /// <summary>
        /// Writes the full plate (a line a row, the wells of a row separated by tabs) to a new temporary file and returns its
        /// path. The plate number is 1-based (the layouts to read); importDescription names the script the file is for.
        /// </summary>
        public static string ConvertPartialPlateFile(string rawDataFilePath, TEMPLATESLib.Template template, int plateNum, string importDescription)
        {
            TEMPLATESLib.PlateLayout plateLayout = Manta2Helpers.GetPlateLayoutToRead(template, plateNum);

            Queue<string> readings = new Queue<string>(File.ReadAllText(rawDataFilePath)
                .Split(Separators, StringSplitOptions.RemoveEmptyEntries)
                .Where(token => double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out _)));

            if (readings.Count < plateLayout.DetailUsedWells)
            {
                throw new ApplicationException(string.Format("The raw data file {0} holds {1} readings; the plate layout uses {2} wells.", rawDataFilePath, readings.Count, plateLayout.DetailUsedWells));
            }

            StringBuilder sb = new StringBuilder();
            for (int row = 0; row < template.Height; row++)
            {
                string[] wells = new string[template.Width];
                for (int column = 0; column < template.Width; column++)
                {
                    int position = row * template.Width + column + 1;
                    wells[column] = position <= plateLayout.Count && plateLayout.get_DetailWellIsUsed(position) ? readings.Dequeue() : "";
                }
                sb.AppendLine(string.Join("\t", wells));
            }

            string filePath = FileHelpers.CreateTempFilename();
            File.WriteAllText(filePath, sb.ToString());
            return filePath;
        }
    }
}
