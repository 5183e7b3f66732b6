/*
 * Contract for a host giving settings code a generator context, an evaluator and string-value
 * formatting.
 */
using NormeRex.PlugIns;
using NormeRex.PlugIns.Expressions;

namespace Charting
{
    internal interface IExpressionSettingsHost
    {
        IGeneratorContext GeneratorContext { get; }

        IContextualEvaluator GetEvaluator();

        string FormatSettingStringValue(string value);
    }
}
