/*
 * Runs a reading session on a plugin and re-raises the session's callbacks as this reader's own
 * events. StartReadings creates the plugin's setup object from the short name and loads the
 * serialized settings into it. It then wraps plugin, setup and positions in a session and
 * subscribes to the session's three callbacks. Position callbacks are forwarded with the index
 * shifted by one, while container and completion callbacks pass straight through. The session
 * field is the only shared state; Stop halts the session and then disposes the reader, which
 * clears that field.
 */
namespace NormeRex.Desktop.MantaIntegration
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using InteropCasts;

    public class DataReader : IDisposable
    {
        /// <summary>
        /// Set once disposal has run, so repeated Dispose calls do nothing.
        /// </summary>
        private bool disposedValue;
        /// <summary>
        /// Short name used to locate the plugin when readings start.
        /// </summary>
        private readonly string hldShortName;
        /// <summary>
        /// Session created by StartReadings; null before that and after disposal.
        /// </summary>
        private ReadingsRunSession runEvents;

        public DataReader(string hldShortName) => this.hldShortName = hldShortName;

        /// <summary>
        /// Raised with the session's position index plus one and the value read there.
        /// </summary>
        public event Action<DataReader, uint, double> PositionRead;

        private void OnPositionRead(uint number, double position)
        {
            if (this.PositionRead != null)
            {
                this.PositionRead(this, number, position);
            }
        }

        public event Action<DataReader> ContainerCompleted;

        private void OnContainerCompleted()
        {
            if (this.ContainerCompleted != null)
            {
                this.ContainerCompleted(this);
            }
        }

        public event Action<DataReader> Completed;

        private void OnCompleted()
        {
            if (this.Completed != null)
            {
                this.Completed(this);
            }
        }

        /// <summary>
        /// This finalizer will for this class run only if the dispose method does not get called.
        /// It gives your base class the opportunity to finalize.
        /// Do not provide a finalizer in types derived from this class.
        /// </summary>
        ~DataReader()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose is here for safety.
            this.Dispose(false);
        }

        /// <summary>
        /// Both arguments must be non-null. The settings bytes are the form produced by the
        /// configuration processor's serialization and are loaded into a fresh setup object before
        /// the session is built.
        /// </summary>
        public void StartReadings(byte[] settings, List<BitArray> readPositions)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            if (readPositions == null)
            {
                throw new ArgumentNullException("readPositions");
            }

            MHLDLib.IMantaHLD plugin;
            var readingPointSetup = Manta2XHldProcessor.CreateHldObject(this.hldShortName, out plugin);
            Manta2XHldProcessor.LoadSettings(settings, readingPointSetup);
            this.runEvents = new ReadingsRunSession(plugin, readingPointSetup, readPositions);
            // Handlers are attached before the session starts, so callbacks from the start onward
            // reach this reader.
            this.runEvents.ReadingEventPosEndpoint += this.RunEvents_ReadingEventPosEndpoint;
            this.runEvents.ReadingEventPlateRead += this.RunEvents_ReadingEventPlateRead;
            this.runEvents.ReadingEventCompleted += this.RunEvents_ReadingEventCompleted;
            var mlcu = this.runEvents.StartReadings();
        }

        private void RunEvents_ReadingEventPlateRead() => this.OnContainerCompleted();

        /// <summary>
        /// Expects StartReadings to have set the session, since it calls into it directly; after
        /// stopping, the reader disposes itself.
        /// </summary>
        public void Stop()
        {
            this.runEvents.StopReadings();
            this.Dispose();
        }

        private void RunEvents_ReadingEventCompleted() => this.OnCompleted();

        /// <summary>
        /// Converts the session's index to the number passed to subscribers, e.g. position 0 is
        /// reported as 1.
        /// </summary>
        private void RunEvents_ReadingEventPosEndpoint(int position, double value)
        {
            var nextPosition = position + 1;
            this.OnPositionRead((uint)nextPosition, value);
        }

        public void Dispose()
        {
            this.Dispose(false);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Detaches from the session, disposes it and clears the field; the flag turns later calls
        /// into no-ops, and the disposing argument is not consulted.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (this.runEvents != null)
                {
                    this.runEvents.ReadingEventPosEndpoint -= this.RunEvents_ReadingEventPosEndpoint;
                    this.runEvents.ReadingEventCompleted -= this.RunEvents_ReadingEventCompleted;
                    this.runEvents.Dispose();
                    this.runEvents = null;
                }

                this.disposedValue = true;
            }
        }
    }
}
