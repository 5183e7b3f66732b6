using System;
using System.Threading.Tasks;

namespace NormeRex.PlugIns.Notifications
{
    /// <summary>
    /// Provides a common interface for controlling a popup.
    /// </summary>
    public interface IPopupController : IDisposable
    {
        /// <summary>
        /// Shows the popup.
        /// </summary>
        Task Show();

        /// <summary>
        /// Closes the popup.
        /// </summary>
        void Close();
    }
}
