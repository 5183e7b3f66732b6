/*
 * Supplies a generator context, a contextual evaluator, and formatting for setting string values.
 */
using NormeRex.PlugIns;
using NormeRex.PlugIns.Expressions;

namespace NormeRex.Analysis.Core.Generators.CurveOverlayGenerators
{
	internal interface IGeneratorContextBase
	{
		IGeneratorContext GeneratorContext { get; }
		IContextualEvaluator GetEvaluator();
		string FormatSettingStringValue(string value);
	}
}
