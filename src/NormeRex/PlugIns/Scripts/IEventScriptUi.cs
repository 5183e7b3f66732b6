namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// An interface that reprsents the UI for Event script plugin
    /// </summary>
    public interface IEventScriptUi
    {
        /// <summary>
        /// Set the custom button title.
        /// </summary>
        /// <param name="title">The title to use on the custom button.</param>
        void SetCustomButtonTitle( string title );

        /// <summary>
        /// Set the custom group title.
        /// </summary>
        /// <param name="title">The title to use on the custom group.</param>
        void SetCustomGroupTitle( string title );

        /// <summary>
        /// Gets the <see cref="IAdviceMessageManager"></see> for adding, removing and clearing user advice messages.
        /// </summary>
        IAdviceMessageManager AdviceMessage { get; }
    }
}
