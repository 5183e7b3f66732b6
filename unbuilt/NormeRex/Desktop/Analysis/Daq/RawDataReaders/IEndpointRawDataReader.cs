/*
 * A reader that reports one value for each position it reads.
 */
using System;

namespace NormeRex.Desktop.Analysis.Daq.RawDataReaders
{
    public interface IEndpointRawDataReader
        : IRawDataReader
    {
        event Action<IEndpointRawDataReader, uint, double> PositionRead;
    }
}
