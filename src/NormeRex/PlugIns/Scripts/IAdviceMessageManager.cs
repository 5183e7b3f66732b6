using NormeRex.PlugIns.Saam;

namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Interface that represents the operations required to interact with user advice messages.
    /// </summary>
    public interface IAdviceMessageManager
    {
        /// <summary>
        /// Shows a user advice message.
        /// </summary>
        /// <param name="message">The message to appear.</param>
        /// <param name="messageType">The type of message to show.</param>
        void Show(string message, Saam.SaamMessageType messageType);
    }
}
