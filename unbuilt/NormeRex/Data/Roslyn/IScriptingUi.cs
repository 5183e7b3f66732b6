/*
 * Gives report scripts advice message display.
 */
namespace NormeRex.Data.Roslyn {
    public interface IScriptingUi {
        IAdviceMessageManager AdviceMessage { get; }
    }
}
