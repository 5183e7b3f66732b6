/*
 * Supplies macro bundles for the evaluation and matrix-transform contexts, all drawing on one
 * AssayProtocolDataHub. Each macro source registers a builder delegate in the inherited TypesMap
 * under its context type, in its constructor; calling that builder with a key style creates a new
 * bundle bound to the same hub. The matrix-transform bundle reads assay, MTA configuration and run
 * details from the hub on every access. It hands its evaluator an MTA XML document and a
 * run-details XML document.
 */
using System;
using System.Xml.Linq;
using NormeRex.Analysis.Expressions;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Macro;
using NormeRex.Macro.Desktop;
using NormeRex.Macro.Desktop.Bundles;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Packages;

namespace ImportWizard
{
    internal static class BuildInfo
    {
        public static readonly DateTime ReleaseDate = new DateTime(2024, 6, 27);
    }
}

namespace ImportWizard
{
    internal class MatrixTransformBundle : MtaMacroBundleBase
    {
        private readonly AssayProtocolDataHub dataHub;

        public MatrixTransformBundle(IMacroKeyStyle keyStyle, AssayProtocolDataHub dataHub) : base(keyStyle)
        {
            // A null hub throws here at once rather than failing later inside a property getter.
            this.dataHub = dataHub ?? throw new global::System.ArgumentNullException("dataHub");
        }
        private AssayProtocolDataHub DataHub { get { return this.dataHub; } }
        private assay Assay { get { return this.DataHub.Assay; } }
        /// <summary>
        /// Not cached: each read goes back to the hub rather than to a stored copy.
        /// </summary>
        protected override MatrixTransformAnalysis MatrixTransformAnalysis { get { return this.DataHub.GetMTAConfig(); } }
        private AssayRunDetails RunDetails { get { return this.DataHub.GetRunDetails(); } }
        protected override void SetEvaluatorContext(Evaluator evaluator)
        {
            // MTA assays parse the plug-in's raw XML; other assays use XDocumentHolder.Value
            // instead.
            var mtaX = this.Assay.GetIsMTA() ? XDocument.Parse(this.Assay.PlugIn.Any.OuterXml) : XDocumentHolder.Value;
            // Run details are serialized to a string and re-parsed, so the evaluator gets an XML
            // copy taken at this call.
            var runX = XDocument.Parse(ModelSerializer.SerializeToString(this.RunDetails));
            evaluator.SetXmlContext(mtaX, runX);
        }
    }
}

namespace ImportWizard
{
    internal class EvaluationMacroSource : TypedMacroSourceBase
    {
        private readonly AssayProtocolDataHub dataHub;
        private readonly IProcessorDataFactory processorDataFactory;
        private readonly IAnalysisContextFactory analysisContextFactory;

        public EvaluationMacroSource(AssayProtocolDataHub dataHub, IProcessorDataFactory processorDataFactory, IAnalysisContextFactory analysisContextFactory, ILog log) : base(log)
        {
            this.dataHub = dataHub ?? throw new global::System.ArgumentNullException("dataHub");
            this.processorDataFactory = processorDataFactory ?? throw new global::System.ArgumentNullException("processorDataFactory");
            this.analysisContextFactory = analysisContextFactory ?? throw new global::System.ArgumentNullException("analysisContextFactory");
            // Registers the evaluation context type. Each builder call creates a new
            // EvaluationMacroBundle that shares this source's hub and factories.
            this.TypesMap[MacroContextTypes.Evaluation] = new BundleBuilder(this.CreateEvaluationBundle);
        }
        private AssayProtocolDataHub DataHub { get { return this.dataHub; } }
        private IProcessorDataFactory ProcessorDataFactory { get { return this.processorDataFactory; } }
        private IAnalysisContextFactory AnalysisContextFactory { get { return this.analysisContextFactory; } }
        private IMacroBundle CreateEvaluationBundle(IMacroKeyStyle keyStyle)
        {
            return new EvaluationMacroBundle(keyStyle, this.DataHub, ProcessorDataFactory, AnalysisContextFactory);
        }
    }
}

namespace ImportWizard
{
    internal class MatrixTransformMacroSource : TypedMacroSourceBase
    {
        private readonly AssayProtocolDataHub dataHub;

        public MatrixTransformMacroSource(AssayProtocolDataHub dataHub, ILog log) : base(log)
        {
            this.dataHub = dataHub ?? throw new global::System.ArgumentNullException("dataHub");
            // Same pattern for the Mta context type, building a MatrixTransformBundle over the
            // same hub.
            this.TypesMap[MacroContextTypes.Mta] = new BundleBuilder(this.CreateMatrixTransformBundle);
        }
        private AssayProtocolDataHub DataHub { get { return this.dataHub; } }
        private IMacroBundle CreateMatrixTransformBundle(IMacroKeyStyle keyStyle)
        {
            return new MatrixTransformBundle(keyStyle, this.DataHub);
        }
    }
}
