/*
 * A reader of repeated measurements: each position read carries the position, the measurement
 * index and the value.
 */
using System;

namespace NormeRex.Desktop.Analysis.Daq.RawDataReaders
{
    public interface IKineticRawDataReader
        : IRawDataReader
    {
        /// <remarks><p>Param2=MeasurementIndex</p></remarks>
        event Action<IKineticRawDataReader, uint, int, double> PositionRead;
    }
}
