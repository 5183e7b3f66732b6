/*
 * Contract for acquisition modules: set up with a protocol object, started and stopped, reporting
 * live results and completion through events.
 */
using System;

namespace NormeRex.PlugIns
{
    public interface IAcquisitionPlugIn
    {
        void Init(object assayProtocol);
        void Start();
        void Stop();

        event EventHandler<LiveResultEventArgs> LiveResult;
        event EventHandler Completed;
    }
}
