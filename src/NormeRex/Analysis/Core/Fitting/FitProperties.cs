/*
 * Holds the fit method, its raw string, the weighting method and whether an axis log transform
 * applies. These are filled either from curve transform settings or from fit info plus an explicit
 * log flag.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Fitting;

namespace NormeRex.Analysis.Core.Fitting
{
	internal class FitProperties : IFitProperties
	{
		/// <summary>
		/// An unspecified X or Y transform counts as None, and the result is true if either
		/// transform is something other than None.
		/// </summary>
		private static bool HasCurveAxisLogTransform(CurveTransformSettings curveSettings)
			=> (curveSettings.XTransformSpecified ? curveSettings.XTransform : CurveLibraryFitLogType.None) != CurveLibraryFitLogType.None
				|| (curveSettings.YTransformSpecified ? curveSettings.YTransform : CurveLibraryFitLogType.None) != CurveLibraryFitLogType.None;

		public bool HasAxisLogTransform { get; }
		public FitMethod? FitMethod { get; }
		public string FitMethodStr { get; }
		public CurveFitWeightMethod WeightMethod { get; }
		
		/// <summary>
		/// The method and weighting method are parsed from the settings' factory strings through
		/// FitHelper.
		/// </summary>
		public FitProperties(CurveTransformSettings settings)
			: this(settings.FactoryFitMethod, FitHelper.GetFitMethodFromFactoryStringMethod(settings.FactoryFitMethod), FitHelper.GetWeightMethod(settings.FactoryWeightMethod), HasCurveAxisLogTransform(settings))
		{ }

		public FitProperties(IFitInfo fitInfo, bool hasAxisLogTransform)
			: this(fitInfo.FitMethodString, fitInfo.UsedFitMethod, fitInfo.WeightMethod, hasAxisLogTransform)
		{ }

		public FitProperties(string fitMethodString, FitMethod? fitMethod, CurveFitWeightMethod weightMethod, bool hasAxisLogTransform)
		{
			FitMethodStr = fitMethodString;
			FitMethod = fitMethod;
			WeightMethod = weightMethod;
			HasAxisLogTransform = hasAxisLogTransform;
		}
	}
}
