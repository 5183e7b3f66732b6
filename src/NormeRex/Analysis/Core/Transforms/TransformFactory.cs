/*
 * Builds a ready-to-use analysis transform from its stored settings. The factory is given an
 * analysis session data object and a transform context at construction and keeps both for its
 * lifetime. Create switches on the settings' ClassName to pick a concrete TransformBase subclass,
 * passing it the settings and the shared context. It then calls Init with the caller's two z
 * indexes and the session data before returning the transform. Several class names share one
 * implementation and differ only in a statistic-type argument, and a ClassName with no matching
 * case throws ArgumentOutOfRangeException.
 */
using System;
using Charting;
using NormeRex.Analysis.Transforms;
using NormeRex.Analysis.Transforms.GeneralCurveFitTransform;
using NormeRex.Analysis.Transforms.StandardCurveFitTransform;
using NormeRex.Analysis.Transforms.XYZInputTransforms;
using NormeRex.Data.Xml;
using Percentage = NormeRex.Analysis.Transforms.Percentage;
using StandardCurveFit = NormeRex.Analysis.Transforms.StandardCurveFitTransform.StandardCurveFit;
using NormeRex.PlugIns;
using NormeRex.PlugIns.TransformDataCaching;

namespace NormeRex.Analysis.Core.Transforms
{
    /// <summary>
    /// A class used for the sole purpose of instantiating various transforms
    /// </summary>
    public class TransformFactory : ITransformFactory
    {
        #region Private Fields

        /// <summary>
        /// Session data handed to Init of every transform this factory creates, so all of them
        /// share this one instance; readonly, so a factory stays tied to a single session.
        /// </summary>
        private readonly AnalysisSessionData analysisSessionData;
        /// <summary>
        /// Context passed to the constructor of every transform created here; the same instance
        /// goes to each one.
        /// </summary>
        private readonly ITransformContext transformContext;

        #endregion

        #region Instance Constructors

        /// <summary>
        /// Initializes a new instance of the TransformFactory class using the specified parameters.
        /// </summary>
        /// <param name="analysisSessionData">The <see cref="AnalysisSessionData"/> containing all analysis session related data.</param>
        /// <param name="transformContext">The <see cref="ITransformContext"/> for the transform factory.</param>
        public TransformFactory(AnalysisSessionData analysisSessionData, ITransformContext transformContext)
        {
            // Checked before assignment so the factory can never hold a null session; the
            // exception names the offending parameter via nameof.
            if (analysisSessionData == null)
            {
                throw new ArgumentNullException(nameof(analysisSessionData));
            }
            this.analysisSessionData = analysisSessionData;
            // Same null rule as above, written as a throw expression: a null context fails
            // construction before the object is usable.
            this.transformContext = transformContext ?? throw new ArgumentNullException(nameof(transformContext));
        }

        #endregion

        #region Instance Properties

        /// <summary>
        /// Gets the <see cref="AnalysisSessionData"/> containing all analysis session related data.
        /// </summary>
        /// <remarks>
        /// A valid non-null <see cref="AnalysisSessionData"/> instance will need to be attached to this
        /// <see cref="TransformFactory"/> for cached data reuse during the analysis calculations.
        /// </remarks>
        private AnalysisSessionData AnalysisSessionData => analysisSessionData;

        /// <summary>
        /// Plain forwarding property over the field; Create reads the context only through this.
        /// </summary>
        private ITransformContext Context => transformContext;

        #endregion

        #region Instance Methods

        /// <summary>
        /// Instantiates a transform object of the appropriate type
        /// </summary>
        public ITransform Create(Transform transformSettings, int zContainerIndex, int zTransformIndex)
        {
            // Typed as TransformBase rather than ITransform because Init is called on it after the
            // switch; every case either assigns it or throws, which satisfies definite assignment.
            TransformBase transform;

            // transformSettings is dereferenced here without a null check, so a null argument
            // surfaces as a NullReferenceException rather than an ArgumentNullException.
            switch (transformSettings.ClassName)
            {
                case ClassName.Percentage:
                    // Percentage resolves through the using alias at the top of the file, which
                    // pins it to the NormeRex.Analysis.Transforms type.
                    transform = new Percentage(transformSettings, Context);
                    break;

                case ClassName.MatrixDifference:
                    transform = new MatrixDifference(transformSettings, Context);
                    break;
                    
                case ClassName.Factor:
                    transform = new Factor(transformSettings, Context);
                    break;

                case ClassName.MatrixExpression:
                    transform = new MatrixExpression(transformSettings, Context);
                    break;

                case ClassName.DualMatrixExpression:
                    transform = new DualMatrixExpression(transformSettings, Context);
                    break;

                case ClassName.ClusterAnalysis:
                    transform = new ClusterAnalysis(transformSettings, Context);
                    break;

                // The six group statistic cases all build GroupStatTransform and differ only in
                // the GroupStatType passed; for example ClassName.Median yields GroupStatTransform
                // with GroupStatType.Median and the same settings and context.
                case ClassName.GroupCount:
                    transform = new GroupStatTransform(GroupStatType.Count, transformSettings, Context);
                    break;

                case ClassName.Average:
                    transform = new GroupStatTransform(GroupStatType.Average, transformSettings, Context);
                    break;

                case ClassName.PercentageCV:
                    transform = new GroupStatTransform(GroupStatType.PercentageCV, transformSettings, Context);
                    break;

                case ClassName.Median:
                    transform = new GroupStatTransform(GroupStatType.Median, transformSettings, Context);
                    break;

                case ClassName.StandardDeviation:
                    transform = new GroupStatTransform(GroupStatType.StandardDeviation, transformSettings, Context);
                    break;
                    
                // The class name GroupMode maps to GroupStatType.Mode, so the enum member names do
                // not match one to one here.
                case ClassName.GroupMode:
                    transform = new GroupStatTransform(GroupStatType.Mode, transformSettings, Context);
                    break;                

                case ClassName.AutoFlag:
                    transform = new AutoFlag(transformSettings, Context);
                    break;

                case ClassName.DilutionFactors:
                    transform = new DilutionFactors(transformSettings, Context);
                    break;

                case ClassName.BlankCorrection:
                    transform = new BlankCorrection(transformSettings, Context);
                    break;

                case ClassName.ExpressionBySampleType:
                    transform = new ExpressionBySampleType(transformSettings, Context);
                    break;

                // StandardCurveFit is bound by a using alias to the StandardCurveFitTransform
                // namespace type, so the name is unambiguous despite several imported namespaces.
                case ClassName.StandardCurveFit:
                    transform = new StandardCurveFit(transformSettings, Context);
                    break;

                // The library variant is a separate class from StandardCurveFit, not a flag on it.
                case ClassName.StandardCurveFitFromLibrary:
                    transform = new StandardCurveFitFromLibraryTransform(transformSettings, Context);
                    break;

                case ClassName.GeneralCurveFit:
                    transform = new GeneralCurveFit(transformSettings, Context);
                    break;

                case ClassName.DoseResponseCurves:
                    transform = new DoseResponseCurves(transformSettings, Context);
                    break;

                case ClassName.ReplicateOutlierRemoval:
                    transform = new ReplicateOutlierRemoval(transformSettings, Context);
                    break;

                // PositionExpression maps to ExpressionByPosition; the word order differs between
                // the class name and the type.
                case ClassName.PositionExpression:
                    transform = new ExpressionByPosition(transformSettings, Context);
                    break;

                case ClassName.ExpressionBySampleGroup:
                    transform = new ExpressionBySampleGroup(transformSettings, Context);
                    break;

                case ClassName.ExpressionBySampleReplicates:
                    transform = new ExpressionBySampleReplicates(transformSettings, Context);
                    break;

                // Plain XY outlier removal and its horizontal variant are handled by two distinct
                // classes.
                case ClassName.XYOutlierRemoval:
                    transform = new OutlierRemovalTransform(transformSettings, Context);
                    break;

                case ClassName.XYOutlierRemovalForHorizontal:
                    transform = new HorizontalOutlierRemovalTransform(transformSettings, Context);
                    break;

                case ClassName.XYJoin:
                    transform = new PositionJoinTransform(transformSettings, Context);
                    break;

                case ClassName.XYBlankCorrection:
                    transform = new XYBlankCorrectionTransform(transformSettings, Context);
                    break;

                case ClassName.XYExpression:
                    transform = new ExpressionTransform(transformSettings, Context);
                    break;

                case ClassName.XYDualExpression:
                    transform = new DualExpressionTransform(transformSettings, Context);
                    break;

                case ClassName.XYReplicatesAverage:
                    transform = new XYReplicatesAverageTransform(transformSettings, Context);
                    break;

                case ClassName.XYReplicatesFunction:
                    transform = new XYReplicatesFunctionTransform(transformSettings, Context);
                    break;

                case ClassName.XYFit:
                    transform = new FitTransform(transformSettings, Context);
                    break;

                case ClassName.XYBaselineCorrection:
                    transform = new BaselineCorrectionTransform(transformSettings, Context);
                    break;

                // Both this type and ReductionFunctionSettings are assigned to a TransformBase
                // variable, so despite the Settings suffix they are transform classes, constructed
                // like every other case.
                case ClassName.XYReductionFitParameter:
                    transform = new XYReductionFitParameterSettings(transformSettings, Context);
                    break;

                case ClassName.XYReductionFunction:
                    transform = new ReductionFunctionSettings(transformSettings, Context);
                    break;

                case ClassName.XYReductionAverage:
                    transform = new AverageTransform(transformSettings, Context);
                    break;

                case ClassName.XYReductionTotal:
                    transform = new TotalTransform(transformSettings, Context);
                    break;

                case ClassName.XYReductionAreaUnderCurve:
                    transform = new AreaUnderCurveTransform(transformSettings, Context);
                    break;

                case ClassName.XYReductionPeak:
                    transform = new ReductionPeakTransform(transformSettings, Context);
                    break;

                case ClassName.XYReductionPeakFit:
                    transform = new PeakFitTransform(transformSettings, Context);
                    break;

                case ClassName.XYReductionMaximumSlope:
                    transform = new MaximumSlopeTransform(transformSettings, Context);
                    break;

                case ClassName.XYReductionYAtX:
                    transform = new YAtXCursorTransform(transformSettings, Context);
                    break;

                case ClassName.XYReductionXAtY:
                    transform = new XAtYReductionTransform(transformSettings, Context);
                    break;

                case ClassName.XYReductionXBetweenY:
                    transform = new XBetweenYReductionTransform(transformSettings, Context);
                    break;

                // Class names prefixed Scan map onto the XYZ-prefixed types from the
                // XYZInputTransforms namespace.
                case ClassName.ScanFlag:
                    transform = new XYZFlag(transformSettings, Context);
                    break;

                case ClassName.ScanBlankCorrection:
                    transform = new XYZBlankCorrection(transformSettings, Context);
                    break;

                // The five scan reduction statistics share the generic XYZReductionGroupStat; the
                // type argument is the settings type matching the class name and the enum picks
                // the statistic, for example ScanReductionCount gives
                // TransformSettingsScanReductionCount with XYZGroupStatType.Count.
                case ClassName.ScanReductionAverage:
                    transform = new XYZReductionGroupStat<TransformSettingsScanReductionAverage>(XYZGroupStatType.Average, transformSettings, Context);
                    break;

                case ClassName.ScanReductionMedian:
                    transform = new XYZReductionGroupStat<TransformSettingsScanReductionMedian>(XYZGroupStatType.Median, transformSettings, Context);
                    break;

                case ClassName.ScanReductionCount:
                    transform = new XYZReductionGroupStat<TransformSettingsScanReductionCount>(XYZGroupStatType.Count, transformSettings, Context);
                    break;

                case ClassName.ScanReductionPercentageCV:
                    transform = new XYZReductionGroupStat<TransformSettingsScanReductionPercentageCV>(XYZGroupStatType.PercentageCV, transformSettings, Context);
                    break;

                case ClassName.ScanReductionStandardDeviation:
                    transform = new XYZReductionGroupStat<TransformSettingsScanReductionStandardDeviation>(XYZGroupStatType.StandardDeviation, transformSettings, Context);
                    break;

                // The scan peak reduction has its own class rather than a generic group statistic.
                case ClassName.ScanReductionPeak:
                    transform = new XYZReductionPeak(transformSettings, Context);
                    break;

                // Any ClassName value not listed above lands here, so a new transform type must
                // also get a case in this switch to be creatable.
                default:
                    // Thrown with no parameter name or message, so the unmatched ClassName value
                    // does not appear in the exception.
                    throw new ArgumentOutOfRangeException();
            }

            // Initialisation runs only after construction, so a constructor cannot rely on the z
            // indexes or the session data; both indexes are passed through unchanged alongside
            // this factory's session data.
            transform.Init(zContainerIndex, zTransformIndex, this.AnalysisSessionData);

            // Callers receive the transform already initialised through Init, exposed only through
            // the ITransform interface.
            return transform;
        }

        #endregion
    }
}
