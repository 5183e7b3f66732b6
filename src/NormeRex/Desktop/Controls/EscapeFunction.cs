/*
 * Exposes StringHelpers.EscapeDataString as a custom function that escapes its single argument.
 */
using NormeRex.Data;

namespace NormeRex.Desktop.Controls
{
    internal class EscapeFunction : ICustomFunction
    {
        public string Evaluate(string argument) => StringHelpers.EscapeDataString(argument);
    }
}
