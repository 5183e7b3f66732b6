using System;
using System.Xml.Serialization;
using System.CodeDom.Compiler;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.8.3928.0"), SerializableAttribute(), XmlTypeAttribute(Namespace = "http://www.normerex.com/matrixtransformanalysis")]
	public enum ClassName
	{
		MatrixDifference,
		ClusterAnalysis,
		Factor,
		ExpressionBySampleGroup,
		ExpressionBySampleReplicates,
		MatrixExpression,
		DualMatrixExpression,
		Average,
		Median,
		PercentageCV,
		StandardDeviation,
		Variance,
		AutoFlag,
		DilutionFactors,
		BlankCorrection,

		/// <summary>The Standard Curve Fit is part of the bioassay package.</summary>
		StandardCurveFit,

		/// <summary>The Standard Curve Fit from Library is part of the bioassay package.</summary>
		StandardCurveFitFromLibrary,

        /// <summary>The General Curve Fit is part of the bioassay package.</summary>
        GeneralCurveFit,

        /// <summary>XY Reduction formulas: Average</summary>
        XYReductionAverage,

        /// <summary>XY Reduction formulas: Total</summary>
        XYReductionTotal,

        /// <summary>XY Reduction formulas: Area Under Curve</summary>
        XYReductionAreaUnderCurve,

        /// <summary>XY Reduction formulas: Peak</summary>
        XYReductionPeak,

        /// <summary>XY Reduction formulas: Peak Fit</summary>
        XYReductionPeakFit,

        /// <summary>XY Reduction formulas: Maximum Slope</summary>
        XYReductionMaximumSlope,

        /// <summary>XY Reduction formulas: Y at X</summary>
        XYReductionYAtX,

        /// <summary>XY Reduction formulas: X at Y</summary>
        XYReductionXAtY,

        /// <summary>XY Reduction formulas: X Between Y</summary>
        XYReductionXBetweenY,

		/// <summary>
		/// XY Blank Correction
		/// </summary>
		XYBlankCorrection,

		/// <summary>
		/// XY Expression
		/// </summary>
		XYExpression,

        /// <summary>
        /// XY Replicates Average
        /// </summary>
        XYReplicatesAverage,

        /// <summary>
        /// Percentage
        /// </summary>
        Percentage,

        /// <summary>
        /// Replicate Outlier Removal
        /// </summary>
        ReplicateOutlierRemoval,

        /// <summary>
        /// XY Outlier Removal
        /// </summary>
        XYOutlierRemoval,

        /// <summary>
        /// XY Fit
        /// </summary>
        XYFit,

        /// <summary>
        /// XY Dual Expression
        /// </summary>
        XYDualExpression,

        /// <summary>
        /// XY Reduction Fit Parameter
        /// </summary>
        XYReductionFitParameter,

        /// <summary>
        /// Dose Response Curves
        /// </summary>
        DoseResponseCurves,

        /// <summary>
        /// Position Expression
        /// </summary>
        PositionExpression,

        /// <summary>
        /// Expression by SampleType
        /// </summary>
        ExpressionBySampleType,

		/// <summary>
		/// XY Join
		/// </summary>
		XYJoin,

		/// <summary>
		/// Standard error of mean (SEM)
		/// </summary>
		StandardErrorOfMean,

		/// <summary>
		/// XY BaselineCorrection
		/// </summary>
		XYBaselineCorrection,

		/// <summary>
		/// XY Replicates Function
		/// </summary>
		XYReplicatesFunction,

		/// <summary>
		/// XY Outlier Removal For Horizontal Axis
		/// </summary>
		XYOutlierRemovalForHorizontal,

		/// <summary>
		/// XY Reduction Function
		/// </summary>
		XYReductionFunction,

		/// <summary>
		/// Scan Flag
		/// </summary>
		ScanFlag,

		/// <summary>
		/// Scan Blank Correction
		/// </summary>
		ScanBlankCorrection,

		/// <summary>
		/// Scan Reduction formulas: Average
		/// </summary>
		ScanReductionAverage,

		/// <summary>
		/// Scan Reduction formulas: Median
		/// </summary>
		ScanReductionMedian,

		/// <summary>
		/// Scan Reduction formulas: Percentage CV
		/// </summary>
		ScanReductionPercentageCV,

		/// <summary>
		/// Scan Reduction formulas: Peak
		/// </summary>
		ScanReductionPeak,

		/// <summary>
		/// Scan Reduction formulas: Standard Deviation
		/// </summary>
		ScanReductionStandardDeviation,
		
		/// <summary>
		/// Scan Reduction formulas: Count(Numeric or Other)
		/// </summary>
		ScanReductionCount,

		/// <summary>
		/// Layout
		/// </summary>
		Layout,

		/// <summary>
		/// Histogram
		/// </summary>
		Histogram,

		/// <summary>
		/// Scatter Plot XY
		/// </summary>
		ScatterPlotXY,

		/// <summary>
		/// Curve Overlay
		/// </summary>
		CurveOverlay,

		/// <summary>
		/// Count of each sample group's valid values
		/// </summary>
		GroupCount,

		/// <summary>
		/// Mode (most frequent value) of each sample group
		/// </summary>
		GroupMode,

		/// <summary>Class index filter: its first output holds whole class indexes.</summary>
		ClassIndexFilter,

		/// <summary>Matrix transforms whose sample tables list both items and replicates.</summary>
		EvalMatrix,
		ItemReps,
		ItemMatrix,
		SampleMatrix,
		PredMatrix,
		File,
		CurveMatrix,
		SplitMatrix,
		RunGradientMatrix,
		MergeMatrix,

		/// <summary>Unique matrix and replicate consolidation: their sample tables list neither.</summary>
		UniqueMatrix,
		ReplicateConsolidation,

		/// <summary>Generation transforms the editor keeps fixed.</summary>
		ErrorTransformationGeneration,
		ReportContentGeneration,

		/// <summary>Plex template (a multiplex protocol's template step).</summary>
		PromeganPlexTemplate,

		/// <summary>Wavelength fit, a curve fit over wavelengths.</summary>
		WLFit,

		/// <summary>A transform made of several transforms.</summary>
		MultiTransform,
	}
}
