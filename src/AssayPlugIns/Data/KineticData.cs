/*
 * Converts a plate-reader data string into one container per plate of per-well kinetic readings.
 * The constructor hands the layout size and the string to ReadingsAnalysis, then CreateKineticData
 * wraps each plate's array of well readings in a KineticDataForContainer and appends it to this
 * list, so list index follows plate order.
 */
using System;
using System.Collections.Generic;
using AssayRun;

namespace AssayPlugIns.Data
{
    /// <summary>
    /// KineticData is RawData as a List of KineticRawDataContainers (plots) which contain KineticRawDataPosition objects. The results are sorted in a  POSITION within each CONTAINER
    /// </summary>
    public class KineticData : List<KineticDataForContainer>
    {
        public enum KineticXType
        {
            Cycle = 0,
            Time = 1,
        }

        private readonly KineticXType _xDataType;

        public KineticData(int layoutWidth, int layoutHeight, string data, KineticXType xDataType)
        {
            _xDataType = xDataType;

            // Only the Cycle X type is built; Time throws before any plate is added.
            if(_xDataType == KineticXType.Cycle)
            {
                List<List<double>[]> allData = ReadingsAnalysis.ExtractPlatesDataAsKineticCycle(layoutWidth, layoutHeight, data);
                CreateKineticData(allData);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public KineticXType XDataType
        {
            get { return _xDataType; }
        }

        public string XAxisTitle
        {
            get { return XDataType == KineticXType.Cycle ? "Cycle" :  "Time"; }
        }

        void CreateKineticData(IEnumerable<List<double>[]> data)
        {
            foreach (List<double>[] platesData in data)
            {
                // Create the container as a List of KineticDataForPosition items
                var kineticContainer = new KineticDataForContainer();

                // The array index is the well index; null entries mark wells without readings and
                // are skipped, so a container can hold fewer positions than the plate has wells.
                int wellsInPlate = platesData.Length;
                for (int position = 0; position < wellsInPlate; position++)
                {
                    if(platesData[position] != null)
                    {
                        // Positions are one-based: array index 0 becomes position 1.
                        var kineticDataForPos = new KineticDataForPosition(position + 1, platesData[position]);
                        kineticContainer.Add(kineticDataForPos);
                    }
                }
                Add(kineticContainer);
            }
        }
    }
}
