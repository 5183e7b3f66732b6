/*
 * Starts and stops a measurement run for an assay protocol through Manta2Helpers, with this object
 * registered as the sink for readings-run events. Start drops any earlier connection-point
 * registration and zeroes the processed-reading count before starting. It then keeps the returned
 * connection point and cookie and hands the new Readings collection to the base class, where
 * ReadingsMade reads from it. Dispose or the finalizer unadvises the connection point, and the
 * disposed flag keeps that to a single pass.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices.ComTypes;

using DLogs;

using MASSDATALib;
using MCREADINGSLib;

using MHLDLib;


namespace Manta2Integration
	{
	public class Manta2RunMeasurements : ReadingsRunEventSink, IDisposable
		{
        private AssayProtocol assayProtocol;
        private IConnectionPoint connectionPoint;
        /// <summary>
        /// Advise cookie returned by StartMeasurements; UnAdviseConnectionPoint sets it back to
        /// zero after unadvising.
        /// </summary>
        private int connectionPointCookie = 0;


        private bool disposed = false;


        public Manta2RunMeasurements(AssayProtocol assayProtocol)
            {
            this.assayProtocol = assayProtocol;
            }


        public void Dispose()
            {
            Dispose(true);
            GC.SuppressFinalize(this);
            }


        /// <summary>
        /// The unadvise runs on both the Dispose and finalizer paths because the COM registration
        /// is not a managed resource.
        /// </summary>
        private void Dispose(bool disposing)
            {
            if (!disposed)
                {
                if (disposing)
                    {
                    // Dispose managed resources here
                    }

                // Dispose unmanaged resources here
                UnAdviseConnectionPoint();
                }

            disposed = true;
            }


        ~Manta2RunMeasurements()
            {
            Dispose(false);
            }


        /// <summary>
        /// Detaches this sink using the stored cookie, but only when Start has obtained a
        /// connection point.
        /// </summary>
        private void UnAdviseConnectionPoint()
            {
            if (connectionPoint != null)
                {
                EventLogger.WriteDebugInformation("Unadvising existing connection point");

                Debug.Assert(connectionPointCookie != 0);
                connectionPoint.Unadvise(connectionPointCookie);
                connectionPointCookie = 0;
                }
            }


        public IReadConfigurationMantaUsage Start(IntPtr windowHandle)
            {
            EventLogger.WriteDebugInformation("Start");

            // The previous run's registration is dropped and the count zeroed first, so
            // ReadingsMade numbers the new collection's readings from 1.
            UnAdviseConnectionPoint();

            ResetReadCount();

            Debug.Assert(base.NumProcessed == 0);

            IReadConfigurationMantaUsage readConfigurationMantaUsage;
            Readings readings;
            // The window handle is passed as a 32-bit int. The helper returns the advise cookie
            // and outputs the usage object, the connection point and the readings collection.
            connectionPointCookie = Manta2Helpers.StartMeasurements(this.assayProtocol,
                windowHandle.ToInt32(),
                this,
                /* out */ out readConfigurationMantaUsage,
                /* out */ out connectionPoint,
                /* out */ out readings
            );

            // The collection is expected to be empty here; readings are added later and reported
            // through ReadingsMade.
            int nReadingsTotal = readings.Count;
            Debug.Assert(nReadingsTotal == 0);

            this.Readings = readings;

            return readConfigurationMantaUsage;
            }


        /// <summary>
        /// Stop does not unadvise; that waits for the next Start or for Dispose.
        /// </summary>
        public void Stop()
            {
            Manta2Helpers.StopMeasurements(this.assayProtocol);
            }
        }
    }
