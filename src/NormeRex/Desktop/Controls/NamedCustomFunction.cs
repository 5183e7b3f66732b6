/*
 * Pairs a name with the ICustomFunction that LogicalExpressionEvaluator registers under it.
 */
namespace NormeRex.Desktop.Controls
{
    internal class NamedCustomFunction
    {
        public NamedCustomFunction(string name, ICustomFunction function)
        {
            Name = name;
            Function = function;
        }

        public string Name { get; }

        public ICustomFunction Function { get; }
    }
}
