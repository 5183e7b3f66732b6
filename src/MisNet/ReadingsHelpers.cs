/*
 * Extension methods that append one point to a readings collection, for endpoint or kinetic data.
 * Every method goes through AddBasicPoint, which adds a new entry and sets its value, OK status,
 * plate, matrix and well. The kinetic methods then set the cycle fields and a time value.
 */
using System;
using System.Windows.Forms;
using MCREADINGSLib;
using MANTAENUMSLib;

namespace MisNet
{
    public static class ReadingsHelpers
    {
        public static void AddEndpoint(this MCREADINGSLib.IReadings readings, double reading, int zPlateNumber, int zMatrix, int zWellNumber)
        {
           AddBasicPoint(readings, reading, zPlateNumber, zMatrix, zWellNumber);
        }

        public static void AddKineticWithTime(this MCREADINGSLib.IReadings readings, double reading, double timeInSeconds, int zPlateNumber, int zMatrix, int zWellNumber, int zCycleNum)
        {
            var singleReadData = AddKineticPointNoTime(readings, reading, zPlateNumber, zMatrix, zWellNumber, zCycleNum);
            
            singleReadData.Time = timeInSeconds;
        }

        private static ISingleReadData AddKineticPointNoTime(MCREADINGSLib.IReadings readings, double reading, int zPlateNumber, int zMatrix, int zWellNumber, int zCycleNum)
        {
            var singleReadData = AddBasicPoint(readings, reading, zPlateNumber, zMatrix, zWellNumber);

            // The cycle number is taken as zero-based. It is stored unchanged in both repeat
            // counters and as CycleNum plus one, so cycle 0 becomes CycleNum 1.
            singleReadData.WellRepeat = singleReadData.PlateRepeat = zCycleNum;
            singleReadData.ResultType = RESULTTYPE.RESULTTYPE_KINETICCYCLE;
            singleReadData.CycleNum = (uint)(zCycleNum + 1);
            return singleReadData;
        }

        public static void AddKineticWithTimeAsCycle(this MCREADINGSLib.IReadings readings, double reading, int zPlateNumber, int zMatrix, int zWellNumber, int zCycleNum)
        {
            var singleReadData = AddKineticPointNoTime(readings, reading, zPlateNumber, zMatrix, zWellNumber, zCycleNum);

            // Here the zero-based cycle index itself becomes the time, so cycle 4 gives Time 4
            // rather than a value in seconds.
            singleReadData.Time = zCycleNum;
        }

        private static ISingleReadData AddBasicPoint(MCREADINGSLib.IReadings readings, double reading, int zPlateNumber, int zMatrix, int zWellNumber)
        {
            ISingleReadData singleReadData = readings.Add() as ISingleReadData;

            // An added entry that is not ISingleReadData is reported in a message box and raised
            // as ArgumentNullException.
            if (singleReadData == null)
            {
                MessageBox.Show("singleReadData is null");
                throw new System.ArgumentNullException();
            }

            singleReadData.Reading = reading;
            singleReadData.Status = READSTATUS.READSTATUS_OK;
            singleReadData.PlateNumber = zPlateNumber;
            singleReadData.Matrix = zMatrix;
            // The well number is stored in ID.
            singleReadData.ID = zWellNumber;
            return singleReadData;
        }

    }
}
