/*
 * Receives _IReadingsRunEvents callbacks from the COM readings run and forwards each one to a
 * matching .NET event; a callback with no subscriber does nothing. ReadingsMade does the real
 * work: it reads each newly reported reading from the assigned Readings collection, indexing past
 * those already processed. It raises ReadingEventPosEndpoint for each reading, and
 * ReadingEventPlateRead whenever a higher repeat cycle appears. The processed count and the
 * highest repeat cycle persist across calls, and ResetReadCount clears only the count. Exceptions
 * thrown by the position and stop handlers are rewrapped as InvalidProgramException.
 */
using MANTAENUMSLib;
using MCREADINGSLib;
using MHLDLib;
using System;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using TEMPLATESLib;

namespace NormeRex.Desktop.MantaIntegration
{
    public class ReadingsRunEventSink : _IReadingsRunEvents
    {

        public ReadingsRunEventSink()
        {
        }

        public delegate void ReadingEvent();
        public event ReadingEvent ReadingEventCompleted;

        public event ReadingEvent ReadingEventErrorContinue;

        public event ReadingEvent ReadingEventErrorRetry;

        public event ReadingEvent ReadingEventFailed;

        public event ReadingEvent ReadingEventPlateRead;

        public event ReadingEvent ReadingEventTubeRequired;

        /// <summary>
        /// Carries the position ID and its endpoint value for each reading.
        /// </summary>
        public delegate void ReadingEventPosReading(int iPosId, double dReading);
        public event ReadingEventPosReading ReadingEventPosEndpoint;

        /// <summary>
        /// The uint index is the cycle index passed to PassKineticWellReading.
        /// </summary>
        public delegate void ReadingEventPosReadingWithIndex(int iPosId, uint uIndex, double dReading);
        public event ReadingEventPosReadingWithIndex ReadingEventPosKineticCycle;

        public delegate void ReadingEventWithStatus(int b);
        public event ReadingEventWithStatus ReadingEventStopped;


        #region _IReadingsRunEvents Members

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
            if (this.ReadingEventCompleted != null)
            {
                this.ReadingEventCompleted();
            }
        }

        /// <summary>
        /// nReadings is the number of readings added since the last call, and indexes into Readings
        /// start at 1. For example, with 10 processed and nReadings 4, it reads 11 through 14 and
        /// the count becomes 14. An empty collection or a range past Count throws
        /// InvalidProgramException. If Readings is null, nothing is read and the count is not
        /// advanced.
        /// </summary>
        public void ReadingsMade(int nReadings)
        {
            try
            {
                if (Readings != null)
                {
                    int iStart = m_nNumProcessed + 1;
                    int iEnd = nReadings + m_nNumProcessed;

                    // These shouldn't fail ever.
                    if (Readings.Count == 0) throw new InvalidProgramException();
                    if (iStart > Readings.Count) throw new InvalidProgramException();
                    if (iEnd > Readings.Count) throw new InvalidProgramException();

                    for (Int32 i = iStart; i <= iEnd; i++)
                    {
                        Int32 iPosId;
                        Int32 iGroup;
                        Int32 iRepeatCycle;
                        Int32 iPlateNo;
                        Double dValue;
                        Int32 iFilter;
                        Int32 iNoOfFlashes;
                        READSTATUS ePlateStatus;
                        Int32 iFilterIndex;
                        Double dFilter2;
                        Int32 iTransmittedFilterIndex;
                        Double dTransmittedFilter;
                        Readings.FastGetAll(i, out iPosId, out iGroup, out iRepeatCycle, out iPlateNo, out dValue, out iFilter,
                                out iNoOfFlashes, out ePlateStatus, out iFilterIndex, out dFilter2, out iTransmittedFilterIndex, out dTransmittedFilter);
                        PassEndpointReading(iPosId, dValue);
                        // m_iRepeatCyle only ever grows, so ReadingEventPlateRead fires once per
                        // new highest cycle. ResetReadCount does not clear it, so a later run
                        // whose cycles do not exceed the earlier maximum raises no plate-read
                        // events.
                        if (iRepeatCycle > m_iRepeatCyle)
                        {
                            m_iRepeatCyle = iRepeatCycle;
                            if (ReadingEventPlateRead != null)
                                ReadingEventPlateRead();
                        }
                    }
                    // The count advances only after the whole batch succeeds; if a handler throws
                    // partway through, the next call starts again from the same index.
                    m_nNumProcessed += nReadings;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// A handler exception is wrapped with its text so that the failing event can be
        /// identified.
        /// </summary>
        private void PassEndpointReading(int iPosId, double dReading)
        {
            if (ReadingEventPosEndpoint != null)
            {
                try
                {
                    ReadingEventPosEndpoint(iPosId, dReading);
                    return;
                }
                catch (Exception ex)
                {
                    throw new InvalidProgramException(
                        $"An " + ex.ToString() + " exception occurred within ReadingEventPosEndpoint handler.", ex);
                }
            }
        }

        public void ReadingsStopped(int b)
        {
            if (ReadingEventStopped != null)
            {
                try
                {
                    ReadingEventStopped(b);
                }
                catch (Exception ex)
                {
                    throw new InvalidProgramException(
                        $"An " + ex.ToString() + " exception occurred within ReadingEventStopped handler.", ex);
                }
            }
        }

        public void PassKineticWellReading(Int32 nCycleIndex, Int32 iPositionId, Double dReading)
        {
            if (ReadingEventPosKineticCycle != null)
            {
                try
                {
                    // In the default unchecked context, a negative cycle index wraps, so -1
                    // becomes 4294967295.
                    ReadingEventPosKineticCycle(iPositionId, (uint)nCycleIndex, dReading);
                    return;
                }
                catch (Exception ex)
                {
                    throw new InvalidProgramException(
                        $"An " + ex.ToString() + " exception occurred within ReadingEventPosKineticCycle handler.", ex);
                }
            }
        }


        #endregion

        /// <summary>
        /// The readings object.
        /// </summary>
        public Readings Readings
        {
            get { return m_Readings; }
            set { m_Readings = value; }
        }

        /// <summary>
        /// The number of readings already passed on; ReadingsMade starts at this value plus one.
        /// </summary>
        private int m_nNumProcessed = 0;

        public int NumProcessed
        {
            get { return m_nNumProcessed; }
        }

        public void ResetReadCount()
        {
            m_nNumProcessed = 0;
        }

        private Readings m_Readings;
        /// <summary>
        /// The highest repeat cycle seen so far; it starts at zero, so a reading with cycle 1
        /// raises the first plate-read event.
        /// </summary>
        private int m_iRepeatCyle;
    }
}
