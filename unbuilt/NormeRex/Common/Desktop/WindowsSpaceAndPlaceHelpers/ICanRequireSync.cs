using System;

namespace NormeRex.Common.Desktop.WindowsSpaceAndPlaceHelpers
{
    /// <summary>
    ///     Interface which represents a window, that can require
    ///     to be synchronized before it is deactivated.
    /// </summary>
    public interface ICanRequireSync
    {
        /// <summary>
        ///     Subscribes to a synchronization callback.
        /// </summary>
        /// <param name="onLocationSync">Callback to be subscribed.</param>
        void SubscribeToLocationSync(Func<bool> onLocationSync);
    }
}
