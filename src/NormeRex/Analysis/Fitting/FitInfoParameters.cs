/*
 * Bundles the inputs one curve fit needs: the processor data, the analysis outputs, the transform
 * class name and the transform's curve-fit parameters. The input data, fit settings, and transform
 * and container indexes of those parameters are exposed as read-only properties.
 */
using NormeRex.CurveFits.BestFit;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Utility;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.Saam;

namespace NormeRex.Analysis.Fitting
{
    public class FitInfoParameters
    {
        private readonly TransformCurveFitParameters transformCurveFitParameters;

        private readonly IProcessorData analysisData;

        private readonly AnalysisOutputs analysisOutputs;

        private readonly ClassName transformClassName;

        /// <summary>
        /// The constructor stores each argument as given, without null checks.
        /// </summary>
        public FitInfoParameters(IProcessorData analysisData, TransformCurveFitParameters transformCurveFitParameters, AnalysisOutputs analysisOutputs, ClassName transformClassName)
        {
            this.analysisData = analysisData;
            this.transformCurveFitParameters = transformCurveFitParameters;
            this.analysisOutputs = analysisOutputs;
            this.transformClassName = transformClassName;
        }

        private TransformCurveFitParameters TransformCurveFitParameters => transformCurveFitParameters;

        public IProcessorData AnalysisData => analysisData;

        /// <summary>
        /// These properties read through to the curve-fit parameters on each access rather than
        /// copying values at construction.
        /// </summary>
        public CurveFitData CfData => TransformCurveFitParameters.InputFitData;

        public IFitSettings Settings => TransformCurveFitParameters.FitSettings;

        public int ZTransformIndex => TransformCurveFitParameters.ZTransformIndex;

        public int ZContainerIndex => TransformCurveFitParameters.ZContainerIndex;

        public AnalysisOutputs AnalysisOutputs => analysisOutputs;

        public ClassName TransformClassName => transformClassName;
    }
}
