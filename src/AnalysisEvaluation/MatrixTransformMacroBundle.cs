/*
 * Macro bundle in curly-brace macro style that supplies a fixed analysis to its base class and
 * loads that analysis and the run details into an evaluator's context.
 */
using NormeRex.Analysis.Expressions;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Macro;
using NormeRex.Macro.Desktop.Bundles;
using NormeRex.PlugIns.Expressions;

namespace AnalysisEvaluation
{
    internal class MatrixTransformMacroBundle : MtaMacroBundleBase
    {
        private readonly MatrixTransformAnalysis mtaConfiguration;
        private readonly AssayRunDetails runDetails;

        /// <summary>
        /// Both arguments are stored without null checks, and the analysis becomes the value of the
        /// MatrixTransformAnalysis override.
        /// </summary>
        public MatrixTransformMacroBundle(MatrixTransformAnalysis mtaConfiguration, AssayRunDetails runDetails) 
            : base(KnownMacroStyles.CurlyBraces)
        {
            this.mtaConfiguration = mtaConfiguration;
            this.runDetails = runDetails;
        }

        protected override MatrixTransformAnalysis MatrixTransformAnalysis => mtaConfiguration;
        private AssayRunDetails RunDetails => runDetails;

        /// <summary>
        /// The analysis and the run details are serialized at each call, so the evaluator gets the
        /// current state of both objects.
        /// </summary>
        protected override void SetEvaluatorContext(Evaluator evaluator)
        {
            evaluator.SetXmlContext(
                MatrixTransformAnalysis.SerializeToString(),
                RunDetails.SerializeToString());
        }
    }
}
