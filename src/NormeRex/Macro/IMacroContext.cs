/*
 * Supplies the key style that macro sources read from their context.
 */
namespace NormeRex.Macro
{
    public interface IMacroContext
    {
        IMacroKeyStyle Style { get; }
    }
}
