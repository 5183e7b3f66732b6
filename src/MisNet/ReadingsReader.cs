/*
 * Lazily enumerates the points of a readings collection and formats each one as a line of text for
 * inspection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MisNet
{
    public static class ReadingsReader
    {
        public static IEnumerable<MCREADINGSLib.ISingleReadData> GetAllReadings(this MCREADINGSLib.IReadings readings)
        {
            // Count is read once before iterating, and items are fetched by 1-based index, so
            // positions run from 1 through Count.
            int nPoints = readings.Count;

            for (int zIndex = 1; zIndex <= nPoints; ++zIndex)
            {
                MCREADINGSLib.ISingleReadData singleReadData = (MCREADINGSLib.ISingleReadData)readings.Item(zIndex);
                yield return singleReadData;
            }
        }

        public static IEnumerable<string> GetAllReadingsAsSimpleText(this MCREADINGSLib.IReadings readings)
        {
            foreach(var read in readings.GetAllReadings())
            {
                    // Produces, for example, "Plate: 1 Matrix: 0 Pos: 5 PlateRep: 2  WellRept: 2
                    // Read: 0.5", with two spaces before WellRept.
                    var simpleResult = string.Format("Plate: {0} Matrix: {1} Pos: {2} PlateRep: {3}  WellRept: {4} Read: {5}",
                        read.PlateNumber, read.Matrix, read.ID,
                        read.PlateRepeat, read.WellRepeat,
                        read.Reading);

                    yield return simpleResult;

            }

        }   
    }
}
