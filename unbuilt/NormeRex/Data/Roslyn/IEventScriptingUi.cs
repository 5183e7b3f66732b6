/*
 * Lets event scripts set custom titles and show advice messages.
 */
namespace NormeRex.Data.Roslyn {
    public interface IEventScriptingUi {
        void SetCustomButtonTitle(string title);
        void SetCustomGroupTitle(string title);
        IAdviceMessageManager AdviceMessage { get; }
    }
}
