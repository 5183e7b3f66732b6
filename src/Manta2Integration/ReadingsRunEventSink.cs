/*
 * Receives readings-run callbacks and re-raises each one as a matching .NET event; a callback with
 * no subscriber does nothing. ReadingsMade also reads the newly added values from the Readings
 * collection that its owner assigns. A running count of processed readings tells it where each new
 * batch starts, so ResetReadCount must be called before every run. Exceptions thrown by handlers
 * of the endpoint, stopped and kinetic-cycle events are wrapped in ReadingsRunEventSinkException
 * and rethrown to the caller of the callback.
 */
using System;
using System.Linq;
using System.Diagnostics;

using DLogs;

using MASSDATALib;
using MCREADINGSLib;

using MHLDLib;


namespace Manta2Integration
	{
	public class ReadingsRunEventSink : _IReadingsRunEvents
		{
		public delegate void ReadingEvent();
		public delegate void ReadingEventPosReading(int iPosId, double dReading);
		public delegate void ReadingEventPosReadingWithIndex(int iPosId, UInt32 uIndex, double dReading);
		public delegate void ReadingEventWithStatus(int iStatus);

		public event ReadingEvent ReadingEventCompleted;
		public event ReadingEvent ReadingEventErrorContinue;
		public event ReadingEvent ReadingEventErrorRetry;
		public event ReadingEvent ReadingEventFailed;
		public event ReadingEvent ReadingEventPlateRead;
		public event ReadingEvent ReadingEventTubeRequired;
        /// <summary>
        /// Raised once for each reading in a ReadingsMade batch, with the reading's position id and
        /// value.
        /// </summary>
        public event ReadingEventPosReading ReadingEventPosEndpoint;
        /// <summary>
        /// Raised from PassKineticWellReading; the cycle index is cast from int to UInt32.
        /// </summary>
        public event ReadingEventPosReadingWithIndex ReadingEventPosKineticCycle;
        public event ReadingEventWithStatus ReadingEventStopped;


		public void ReadingsErrorContinue()
			{
			if (ReadingEventErrorContinue != null)
				ReadingEventErrorContinue();
			}

		public void ReadingsErrorRetry()
			{
			if (ReadingEventErrorRetry != null)
				ReadingEventErrorRetry();
			}

		public void ReadingsFailed()
			{
			if (ReadingEventFailed != null)
				ReadingEventFailed();
			}

		public void ReadingsPlateRead()
			{
			if (ReadingEventPlateRead != null)
				ReadingEventPlateRead();
			}

		public void ReadingsTubeRequired()
			{
			if (ReadingEventTubeRequired != null)
				ReadingEventTubeRequired();
			}

		public void ReadingsCompleted()
			{
			if (ReadingEventCompleted != null)
				ReadingEventCompleted();
			}

        /// <summary>
        /// The count is the batch size, not an index. For example, with 5 readings already
        /// processed and nReadings = 3, indices 6 through 8 are read and the count becomes 8. If
        /// Readings is null, nothing is raised and the count stays the same.
        /// </summary>
        public void ReadingsMade(int nReadings /* Num readings retrieved; index is internal to _IReadingsRunEvents */)
            {
            if (this.Readings != null)
                {
                int iFirstReading = m_numProcessed + 1; // +1 because of 1-based Readings index
                int iLastReading = nReadings + m_numProcessed;
                // These range checks run only in debug builds; a release build goes straight to
                // FastGetAll.
                Debug.Assert(this.Readings.Count > 0);
                Debug.Assert(iFirstReading <= Readings.Count);
                Debug.Assert(iLastReading <= Readings.Count);
                int iPosId;
                int iIndex;
                int iDataId;
                int iDeltaId;

                double dValue;
                int iMultiplier;
                double dAverage;

                int iRequestId;
                MANTAENUMSLib.READSTATUS eReadStatus;
                int iRequestState;
                int iMoreData;
                double dTimeStamp;

                for (int i = iFirstReading; i <= iLastReading; i++)
                    {
                    // Every field for reading i is fetched, but only the position id and the value
                    // are passed on.
                    Readings.FastGetAll(i,
                        /*out*/ out iPosId,
                        /*out*/ out iIndex,
                        /*out*/ out iDataId,
                        /*out*/ out iRequestId,
                        /*out*/ out dValue,
                        /*out*/ out iDeltaId,
                        /*out*/ out iMultiplier,
                        /*out*/ out eReadStatus,
                        /*out*/ out iRequestState,
                        /*out*/ out dAverage,
                        /*out*/ out iMoreData,
                        /*out*/ out dTimeStamp
                    );


                    #region Raise ReadingEventPosEndpoint
                    if (ReadingEventPosEndpoint != null)
                        {
                        try
                            { ReadingEventPosEndpoint(iPosId, dValue); }
                        catch (System.Exception exc)
                            {
                            // The message holds the full exception text. The rethrow leaves the
                            // loop early, so the rest of the batch is not raised and the count is
                            // not advanced.
                            string strMessage = "An " + exc.ToString() + " exception occurred within ReadingEventPosEndpoint handler.";
                            Debug.Assert(false, strMessage);
                            throw new ReadingsRunEventSinkException(strMessage, exc);
                            }
                        }
                    #endregion
                    }

                // The count is advanced after the whole batch, so the next batch starts just past
                // this one's last index.
                m_numProcessed += nReadings;
                }
            }

		/// <summary>
		/// The status is passed to handlers unchanged.
		/// </summary>
		public void ReadingsStopped(int iStatus)
			{
			if (ReadingEventStopped != null)
                {
                  try
				    { ReadingEventStopped(iStatus); }
                catch (System.Exception exc)
                    {
                    string strMessage = "An " + exc.ToString() + " exception occurred within ReadingEventStopped handler.";
                    throw new ReadingsRunEventSinkException(strMessage, exc);
                    }
                }
			}


        public void PassKineticWellReading(int nCycleIndex, int iPositionId, double dReading /* Passed via direct call from MARS */)
            {
            if (ReadingEventPosKineticCycle != null)
                {
                  try
                    { ReadingEventPosKineticCycle(iPositionId, (UInt32)nCycleIndex, dReading); }
                catch (System.Exception exc)
                    {
                    string strMessage = "An " + exc.ToString() + " exception occurred within ReadingEventPosKineticCycle handler.";
                    throw new ReadingsRunEventSinkException(strMessage, exc);
                    }
                }
            }
        


        /// <summary>
        /// Assigned by Manta2RunMeasurements.Start after each run begins; ReadingsMade does nothing
        /// while it is null.
        /// </summary>
        public Readings Readings
            {
            get;
            set;
            }


        public int NumProcessed
            {
            get { return m_numProcessed; }
            }


        public void ResetReadCount()
            {
            m_numProcessed = 0;
            }


        /// <summary>
        /// The number of readings already reported in the current run, which is also the 0-based
        /// offset of the next batch.
        /// </summary>
        private int m_numProcessed = 0;
		}
	}
