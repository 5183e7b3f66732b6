// Stand-in for the COM classes Readings and SingleReadData of the legacy instrument software's type library MCREADINGSLib
// (no COM here): a plain in-memory collection of read points. It compiles into the library (not into a stubs project),
// because it implements the type library's interfaces IReadings and ISingleReadData and names the MANTAENUMSLib enums,
// whose one copy stands elsewhere in the library.
using System.Collections;
using System.Collections.Generic;
using MANTAENUMSLib;

namespace MCREADINGSLib
{
    /// <summary>
    /// The readings of one run, in the order they were added (the COM collection's index is 1-based).
    /// </summary>
    public class Readings : IReadings
    {
        private readonly List<SingleReadData> items = new List<SingleReadData>();

        public int Count
        {
            get { return items.Count; }
        }

        public object Item(object ElementNo)
        {
            return items[System.Convert.ToInt32(ElementNo) - 1];
        }

        public object Add()
        {
            var singleReadData = new SingleReadData();
            items.Add(singleReadData);
            return singleReadData;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        /// <summary>
        /// All values of the reading at the 1-based index at once (the data id is the reading's matrix). The request, delta, multiplier, average and
        /// more-data values belong to the instrument's request handling, which is not here: they come back as 0.
        /// </summary>
        public void FastGetAll(int index, out int posId, out int readingIndex, out int dataId, out int requestId, out double value,
            out int deltaId, out int multiplier, out READSTATUS readStatus, out int requestState, out double average,
            out int moreData, out double timeStamp)
        {
            SingleReadData reading = items[index - 1];
            posId = reading.ID;
            readingIndex = index;
            dataId = reading.Matrix;
            requestId = 0;
            value = reading.Reading;
            deltaId = 0;
            multiplier = 0;
            readStatus = reading.Status;
            requestState = 0;
            average = 0;
            moreData = 0;
            timeStamp = reading.Time;
        }
    }

    /// <summary>
    /// One measured value of a Readings collection.
    /// </summary>
    public class SingleReadData : ISingleReadData
    {
        public int ID { get; set; }
        public READSTATUS Status { get; set; }
        public int PlateNumber { get; set; }
        public int Matrix { get; set; }
        public int PlateRepeat { get; set; }
        public double Time { get; set; }
        public double Reading { get; set; }
        public int WellRepeat { get; set; }
        public RESULTTYPE ResultType { get; set; }
        public uint CycleNum { get; set; }
    }
}
