/*
 * Expands macros in a MatrixTransformAnalysis by serializing it to a string, letting the macro
 * bundle rewrite that text, and deserializing the result into a new instance.
 */
using NormeRex.Analysis.Expressions;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Macro;
using NormeRex.Macro.Desktop.Bundles;
using NormeRex.PlugIns.Expressions;

namespace AnalysisEvaluation
{
    internal static class MacroExpansionExtensions
    {
        public static MatrixTransformAnalysis ApplyMacroBundle(
            this MatrixTransformAnalysis mta, IMacroBundle macroBundle)
        {
            // If either argument is null, the round trip is skipped and the input comes back
            // unchanged.
            if (mta == null || macroBundle == null) return mta;

            var serialized = mta.SerializeToString();

            serialized = macroBundle.ReplaceXml(serialized);

            return serialized.DeserializeString<MatrixTransformAnalysis>();
        }
    }
}
