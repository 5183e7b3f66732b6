using System;
using System.Windows;

namespace NormeRex.Security.Common.UI
{
    using NormeRex.PlugIns.Desktop;
    using NormeRex.PlugIns.Logging;

    /// <summary>
    /// Class is used for handling exceptions from user interface.
    /// </summary>
    public class ExceptionHandler
    {
        private readonly IMessageBoxManager _messageBoxManager;
        private readonly ILog _log;

        /// <summary>
        /// Initializes new instance of the <see cref="ExceptionHandler"/> class.
        /// </summary>
        /// <param name="messageBoxManager">Message box manager to be used for error displaying.</param>
        /// <param name="log">Log for saving errors.</param>
        /// <exception cref="ArgumentNullException">
        /// ArgumentNullException is thrown if there is no valid instance provided for the parameters.
        /// </exception>
        public ExceptionHandler(IMessageBoxManager messageBoxManager, ILog log)
        {
            // Both dependencies are checked up front so a handler can never be built that fails
            // later while reporting an error.
            this._messageBoxManager = messageBoxManager ?? throw new ArgumentNullException("messageBoxManager");
            this._log = log ?? throw new ArgumentNullException("log");
        }

        private IMessageBoxManager MessageBoxManager
        {
            get
            {
                return this._messageBoxManager;
            }
        }

        private ILog Log
        {
            get
            {
                return this._log;
            }
        }

        /// <summary>
        /// Invokes given action.
        /// </summary>
        /// <param name="action">Action to be invoked.</param>
        /// <returns>Returns true if invoking was successful.</returns>
        public bool Wrap(Action action)
        {
            // Every exception from the action is caught, logged and reported, so callers see only
            // a true or false result and the exception never reaches them.
            try
            {
                action();
                return true;
            }
            catch (Exception exception)
            {
                this.HandleException(exception);
                return false;
            }
        }

        private void HandleException(Exception exception)
        {
            // Full details go to the log while the user sees only a generic message pointing to
            // the log file.
            this.Log.Error("The operation has failed.", exception);
            this.MessageBoxManager.Show("Internal error occurred. Please see details in a log file.", "Enhanced Security", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
