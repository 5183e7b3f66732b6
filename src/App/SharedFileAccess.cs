/*
 * Serializes file operations across processes with a named machine-wide mutex built from typeKey.
 * AcquireAccess returns a scope that waits up to 1500 ms for ownership and releases it when
 * disposed. Callers that use the same key are serialized against each other. The access rule
 * grants the World SID synchronize and modify rights, so processes under other accounts can open
 * and use the same mutex.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using NormeRex.PlugIns.Logging;

namespace App
{
    internal class SharedFileAccess : IDisposable
    {
        private const int TimeoutMiliseconds = 1500;

        private bool isDisposed = false;
        private readonly ILog log;
        private readonly string typeKey;
        private readonly Mutex accessMutex;

        public SharedFileAccess(ILog log, string typeKey)
        {
            this.log = log ?? throw new ArgumentNullException(nameof(log));
            this.typeKey = typeKey;

            accessMutex = CreateOrOpenMutex();
        }

        private ILog Log => log;
        private string TypeKey => typeKey;
        private Mutex AccessMutex => accessMutex;

        public IDisposable AcquireAccess()
        {
            if (isDisposed)
                throw new ObjectDisposedException("This SharedAccess is no longer available.");

            return new MutexScope(Log, AccessMutex);
        }

        private Mutex CreateOrOpenMutex()
        {
            // The doubled braces escape to literal braces, so the key abc gives Global\{abc}. The
            // Global prefix makes the name visible across sessions.
            string name = $"Global\\{{{TypeKey}}}";

            // The mutex is not initially owned, and an existing mutex of that name is opened
            // instead of created; mutexCreated is only logged.
            var mutex = new Mutex(false, name, out bool mutexCreated, CreateSecurity());

            Log.Debug($"SharedAccess mutex with name {name} created as new {mutexCreated}");

            return mutex;
        }

        private MutexSecurity CreateSecurity()
        {
            MutexSecurity security = new MutexSecurity();
            security.AddAccessRule(new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.Synchronize | MutexRights.Modify, AccessControlType.Allow));

            return security;
        }

        protected void Dispose(bool disposing)
        {
            if (isDisposed)
                return;

            isDisposed = true;

            if (disposing)
            {
                ReleaseMutex();
            }
        }

        /// <summary>
        /// Waits up to the timeout, releases the ownership it gains, then closes the handle.
        /// </summary>
        private void ReleaseMutex()
        {
            if (AccessMutex.WaitOne(TimeoutMiliseconds))
            {
                AccessMutex.ReleaseMutex();
            }

            AccessMutex.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Passes false, so the finalizer never touches the mutex.
        /// </summary>
        ~SharedFileAccess()
        {
            Dispose(false);
        }

        private class MutexScope : IDisposable
        {
            private readonly ILog log;
            private readonly Mutex mutex;

            public MutexScope(ILog log, Mutex mutex)
            {
                this.log = log ?? throw new ArgumentNullException(nameof(log));
                this.mutex = mutex ?? throw new ArgumentNullException(nameof(mutex));

                // Throws when the wait fails, so a MutexScope only exists while it holds
                // ownership.
                if (AcquireMutex())
                    return;

                Log.Warn("Unable to acquire mutex ownership, the operation will not be logged.");

                throw new InvalidOperationException("Failed to obtain the file access.");
            }

            private ILog Log => log;
            private Mutex Mutex => mutex;

            private bool AcquireMutex()
            {
                try
                {
                    return Mutex.WaitOne(TimeoutMiliseconds);
                }
                catch (AbandonedMutexException)
                {
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            public void Dispose()
            {
                Log.Debug("The file operation has completed.");
                // Mutex ownership is tied to a thread, so the scope must be disposed on the thread
                // that created it.
                Mutex.ReleaseMutex();
            }
        }

    }
}
