/*
 * Factory contract that creates IContextHelp instances for callers that need help.
 */
namespace NormeRex.PlugIns.Desktop
{
    public interface IContextHelpFactory
    {
        IContextHelp Create();
    }
}
