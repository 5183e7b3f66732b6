/*
 * Allocates an IMacroSource array of the given length with every slot null; a negative length
 * throws at allocation.
 */
namespace ReportExport
{
    internal sealed class MacroSourceArrayFactory
    {
        internal static NormeRex.Macro.Desktop.IMacroSource[] CreateArray(
            int length
        )
        {
            return new NormeRex.Macro.Desktop.IMacroSource[length];
        }
    }
}
