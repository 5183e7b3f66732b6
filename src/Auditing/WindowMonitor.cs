/*
 * Runs reads and commands against a WPF window on the thread that owns it, whether or not the
 * caller is already on that thread. Each public method passes a small delegate to
 * InvokeDispatcherAction, which either runs it inline or queues it on the window's dispatcher and
 * awaits it. The getters copy values out through captured locals that start at default values.
 */
namespace Auditing
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Interop;
    using NormeRex.Common;

    /// <summary>
    /// Wraps a window and runs actions on its dispatcher thread
    /// </summary>
    internal class WindowMonitor
    {
        #region Constants and Fields

        /// <summary>
        /// The wrapped window; the constructor rejects null, so the dispatcher calls can always
        /// dereference it.
        /// </summary>
        private readonly Window instance;

        /// <summary>
        /// Kept exactly as passed, null included; it is only exposed through Title.
        /// </summary>
        private readonly string title;

        #endregion

        #region Constructors

        public WindowMonitor(Window instance, string title)
        {
            if (instance == null) { throw new ArgumentNullException(nameof(instance)); }

            this.instance = instance;
            this.title = title;
        }

        #endregion

        #region Properties

        public Window Instance { get { return this.instance; } }

        public string Title { get { return this.title; } }

        #endregion

        #region Public Methods

        public async Task<Visibility> GetVisibilityAsync()
        {
            // Collapsed is what callers get if the delegate never assigns, because failures are
            // logged rather than thrown.
            var visibility = Visibility.Collapsed;

            await this.InvokeDispatcherAction(delegate (Window window)
            {
                visibility = window.Visibility;
            });

            return visibility;
        }

        public async Task<IntPtr> GetHandleAsync()
        {
            // Stays Zero on failure, and WindowInteropHelper also yields Zero when the window has
            // no native handle yet.
            IntPtr handle = IntPtr.Zero;

            await this.InvokeDispatcherAction(delegate (Window window)
            {
                handle = new WindowInteropHelper(window).Handle;
            });

            return handle;
        }

        public async Task CloseAsync()
        {
            await this.InvokeDispatcherAction(delegate (Window window)
            {
                window.Close();
            });
        }

        public async Task FocusAsync()
        {
            await this.InvokeDispatcherAction(delegate (Window window)
            {
                window.Focus();
            });
        }

        #endregion

        #region Private Methods

        // This method is aim to support custom lock-screen instance which may not run on UI thread (from loaded plugin)
        private async Task InvokeDispatcherAction(Action<Window> action)
        {
            if (action == null) { throw new ArgumentNullException(nameof(action)); }

            try
            {
                // Already on the owning thread, so the action runs directly without queueing.
                if (this.Instance.Dispatcher.Thread == Thread.CurrentThread)
                {
                    action(this.Instance);
                }
                else // Invoke if engaged thread is NOT same as window instance's thread
                {
                    // Awaiting the queued operation means the captured local is assigned before
                    // the caller returns it.
                    await this.Instance.Dispatcher.BeginInvoke(action, this.Instance);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed here, so none of the public methods report failure to
                // their callers.
                Logger.Error("AutoLogOutMonitoring.InvokeDispatcherAction failed.", ex);
            }
        }

        #endregion
    }
}
