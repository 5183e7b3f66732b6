/*
 * Describes one measurement to import: which sheet and rows hold it, its technology and type, and
 * the matrix name it is stored under. The parser reads RowStart or, for plate data split over
 * several blocks, every entry of MultiRowStart.
 */
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    class ImportOperation
    {
        public string MatrixName { get; set; }
        public string OperationName { get; set; }
        public DetectionTechnology Technology { get; set; }
        public MeasurementType MeasurementType { get; set; }
        public bool IsPlateData { get; set; }

        /// <summary>
        /// Mirrors the first entry of MultiRowStart. It reads -1 while the list is empty, and the
        /// first assignment adds an entry instead of replacing one.
        /// </summary>
        public int RowStart
        {
            get
            {
                if (MultiRowStart.Count == 0)
                {
                    return -1;
                }
                return MultiRowStart.First();
            }
            set
            {
                if (MultiRowStart.Count == 0)
                {
                    MultiRowStart.Add(value);
                    return;
                }

                MultiRowStart[0] = value;
            }
        }

        public string SheetName { get; set; }
        public int ColumnIndex { get; set; }
        public int OperationOrder { get; set; }
        public List<int> MultiRowStart { get; set; }

        /// <summary>
        /// Starts with an empty list, so RowStart reads -1 until it is assigned.
        /// </summary>
        public ImportOperation()
        {
            MultiRowStart = new List<int>();
        }
    }
}
