/*
 * Supplies assay details to event scripts and forwards matrix transform analysis changes to the
 * operations object taken from the event parameters. IsPluginMta reports whether those operations
 * are supported, and each change to the analysis is written back through
 * SetMatrixTransformAnalysis.
 */
using System;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Scripts;
using NormeRex.Scripting.Events.EventModelParameters;

namespace NormeRex.Scripting.Events.EventModels
{
    public class EventInAssayDetails : AssayDetailsBase
    {
        private readonly IMatrixTransformAnalysisOperations matrixTransformAnalysisOperations;

        private readonly string _assayProtocolFilePath;
        protected override bool IsPluginMta { get { return matrixTransformAnalysisOperations.IsSupported; } }
        public override string AssayProtocolFilePath { get { return _assayProtocolFilePath; } }

        public EventInAssayDetails(EventParametersBase parameters, NormeRex.PlugIns.IEvaluatorFacade evaluatorFacade)
            : base(parameters.ProcessorData, evaluatorFacade)
        {
            matrixTransformAnalysisOperations = parameters.MatrixTransformAnalysisOperations;
            _assayProtocolFilePath = parameters.AssayProtocolFilePath;
        }

        public override void UpdateMTAConfig(MatrixTransformAnalysis mta)
        {
            if (mta == null) throw new ArgumentNullException("mta");
            matrixTransformAnalysisOperations.SetMatrixTransformAnalysis(mta);
        }
        public override void SetTransform(int uTransformIndex, Transform transform)
        {
            // Reads the current analysis, changes one transform, then pushes the whole analysis
            // back; the edit reaches the operations object only through the last call.
            var mta = MatrixTransformAnalysis;
            mta.SetTransform(uTransformIndex, transform);
            matrixTransformAnalysisOperations.SetMatrixTransformAnalysis(mta);
        }
    }
}
