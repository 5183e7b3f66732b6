using System;

namespace NormeRex.PlugIns.Notifications
{
    /// <summary>
    /// Each call wraps the popup made by popupFactory in its own controller, one popup per
    /// controller.
    /// </summary>
    public interface IPopupControllerFactory
    {
        /// <summary>
        /// Creates a new controller that manages one instance of a popup.
        /// </summary>
        /// <param name="popupFactory">
        /// A factory to create a new popup.
        /// </param>
        /// <returns>A controller object that wraps a popup.</returns>
        IPopupController<T> Create<T>(Func<T> popupFactory)
            where T : IPopup;
    }

    /// <summary>
    /// Provides a common interface for controlling a popup.
    /// </summary>
    /// <typeparam name="T">The type of popup controlled by this controller.</typeparam>
    public interface IPopupController<out T> : IPopupController
        where T : IPopup
    {
        /// <summary>Gets the popup controlled by this controller.</summary>
        T Popup { get; }
    }
}
