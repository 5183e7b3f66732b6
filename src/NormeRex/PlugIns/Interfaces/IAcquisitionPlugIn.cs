using System;

namespace NormeRex.PlugIns.Interfaces
{
    /// <summary>
    /// Acquisition lifecycle: Init with the assay protocol, then Start and Stop; LiveResult carries
    /// each live result and Completed signals the end.
    /// </summary>
    public interface IAcquisitionPlugIn
    {
        void Init(object assayProtocol);                            // Create and initialise the Acquisition class
        void Start();                                               // Start executing the Acquisition
        void Stop();                                                // Stop executing the acquisition

        // Invoked when a Live Result becomes available
        event EventHandler<LiveResultEventArgs> LiveResult;

        event EventHandler Completed;                               // Tell the GUI when the job has been completed
    }
}
