/*
 * Common reader lifecycle: apply the configuration and used layout positions, then Start and Stop,
 * with container-completed and completed events; readers are disposable.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace NormeRex.Desktop.Analysis.Daq.RawDataReaders
{
    public interface IRawDataReader
        :IDisposable
     {
        event Action<IRawDataReader> ContainerCompleted;
        event Action<IRawDataReader> Completed;

        void ApplyConfiguration(AssayDaqConfiguration configuration, List<BitArray> layoutUsedPositions, bool testMode = false);
        void Start();
        void Stop();
    }
}
