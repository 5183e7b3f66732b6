using System;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;

namespace NormeRex.Security.SyncService.DesktopInteraction
{
    public class SystemSessionEventsProvider : IDisposable
    {
        #region Events declaration
        /// <summary>
        /// Raised when user tries logs off, shuts down the machine etc...
        /// </summary>
        public event EventHandler SessionEnding;
        #endregion

        /// <summary>
        /// ExecutionAndPublication ensures only one provider, and so one hidden form, is ever
        /// created even when Instance is first read from several threads.
        /// </summary>
        private static readonly Lazy<SystemSessionEventsProvider> _singleton = new Lazy<SystemSessionEventsProvider>(() => new SystemSessionEventsProvider(), LazyThreadSafetyMode.ExecutionAndPublication);
        /// <summary>
        /// Provides access to the singleton instance.
        /// The value is lazy-loaded.
        /// </summary>
        public static SystemSessionEventsProvider Instance
        {
            get { return _singleton.Value; }
        }

        private HiddenForm _form;

        /// <summary>
        /// This class needs to be singleton because the form needs a Windows message loop and if closed it stops.
        /// </summary>
        private SystemSessionEventsProvider()
        {
            _form = new HiddenForm();
            _form.SessionEnding += HiddenForm_SessionEnding;
        }

        #region Helper methods
        private void RunHiddenFormOnThread()
        {
            // Blocks this thread running the form's message loop until the form closes or
            // Application.Exit is called.
            Application.Run(_form);
        }

        private void DisposeInternals()
        {
            Stop();
            _form.SessionEnding -= HiddenForm_SessionEnding;
        }
        #endregion

        #region Events handling
        private void HiddenForm_SessionEnding(object sender, EventArgs e)
        {
            Trace.WriteLine(string.Format("{0:HH:mm:ss.ffff}: SessionEnding event invoked.", DateTime.Now));

            if (SessionEnding == null) return;
            SessionEnding(this, e);
        }
        #endregion

        #region IDisposable and finalizer implementations
        public void Dispose()
        {
            DisposeInternals();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs on the finalizer thread, so Stop here also ends message loops from a thread other
        /// than the form's.
        /// </summary>
        ~SystemSessionEventsProvider()
        {
            DisposeInternals();
        }
        #endregion

        #region Public operations

        /// <summary>
        /// Each call starts a new thread running the same form; a form can run only once, so Run is
        /// meant to be called once per instance.
        /// </summary>
        public void Run()
        {
            ThreadStart ts = new ThreadStart(RunHiddenFormOnThread);
            new Thread(ts).Start();
        }

        public void Stop()
        {
            // Application.Exit closes all forms on every message loop in the process, not only the
            // hidden one.
            Application.Exit();
        }
        #endregion
    }
}
