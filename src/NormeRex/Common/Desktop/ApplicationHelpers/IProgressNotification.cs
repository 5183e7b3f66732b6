using System;

namespace NormeRex.Common.Desktop.ApplicationHelpers
{
    /// <summary>
    /// Each call to Run returns a handle, and disposing that handle ends that operation.
    /// </summary>
    public interface IProgressNotification
    {
        /// <summary>
        /// Start a visual operation in the running of this command
        /// </summary>
        /// <returns>Handle to the run operation</returns>
        IDisposable Run(bool immediately = false);
    }
}
