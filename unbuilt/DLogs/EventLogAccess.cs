/*
 * Reads messages from one Windows event log, whose name is read through
 * ResourceStrings.ReadEncodedString each time an instance is built. Entries are treated as ordered
 * oldest to newest, so the last index is the latest entry, and both lookups read entries through
 * the asserting index helper. Disposing releases the EventLog; two exception types with the usual
 * constructors are declared alongside.
 */
using System;
using System.Diagnostics;

namespace DLogs
{
    public class EventLogAccess : IDisposable
    {
        private bool disposed;
        private EventLog log = new EventLog(Resources.ResourceStrings.ReadEncodedString(1693));

        public EventLogAccess()
        {}

        public string GetLatestEntryMessage()
        {
            if (Count == 0)
                return null;

            // Count - 1 is the newest entry; with 5 entries this reads index 4.
            EventLogEntry entry = GetEventLogEntry(Count - 1);
            return entry.Message;
        }

        public string GetLatestEntryMessage(string source)
        {
            Debug.Assert(!string.IsNullOrEmpty(source));

            // Count is read once, so the scan starts from the entry count at the moment of the
            // call.
            int count = Count;
            if (count == 0)
                return null;
            // Walks backwards so the first entry with a matching source is the newest one; null is
            // returned if none match.
            for (int index = count - 1; index >= 0; index--)
            {
                EventLogEntry entry = GetEventLogEntry(index);
                if (entry.Source == source)
                    return entry.Message;
            }
            return null;
        }

        public int Count
        {
            get { return log.Entries.Count; }
        }

        /// <summary>
        /// The asserts check the range only in debug builds; in release the index goes straight to
        /// log.Entries.
        /// </summary>
        private EventLogEntry GetEventLogEntry(int index)
        {
            Debug.Assert(index >= 0);
            Debug.Assert(index < log.Entries.Count);

            return log.Entries[index];
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The log is released only on an explicit Dispose; the finalizer passes false and leaves
        /// it untouched.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    log.Dispose();
                }
            }
            disposed = true;
        }
        #endregion

        ~EventLogAccess()
        {
            Dispose(false);
        }
    }

    [Serializable]
    public class EventLoggerException : Exception
    {
        public EventLoggerException()
            : base()
        { }
        public EventLoggerException(string message)
            : base(message)
        { }
        public EventLoggerException(string message, Exception inner)
            : base(message, inner)
        { }
        /// <summary>
        /// Used when the exception is deserialized.
        /// </summary>
        protected EventLoggerException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }

    [Serializable]
    public class EventLogAccessException : Exception
    {
        public EventLogAccessException()
            : base()
        { }
        public EventLogAccessException(string message)
            : base(message)
        { }
        public EventLogAccessException(string message, Exception inner)
            : base(message, inner)
        { }
        protected EventLogAccessException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }
}
