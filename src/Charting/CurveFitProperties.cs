/*
 * Holds a fixed set of curve-fit settings behind IFitProperties: the fit method as a string and as
 * an optional FitMethod, the weighting method, and whether any axis has a log transform. Two
 * constructors feed the four-argument one. The first derives all values from
 * CurveTransformSettings through FitHelper and GetHasAxisTransform. The second copies them from an
 * IFitInfo and takes the transform flag from the caller. Fields are set once in the constructor
 * and are only read after that.
 */
using NormeRex.Data.Xml;
using NormeRex.Data.Analysis;
using NormeRex.PlugIns.Fitting;

namespace Charting
{
    internal class CurveFitProperties : IFitProperties
    {
        private readonly string _fitMethodStr;
        /// <summary>
        /// Nullable, so anyone reading FitMethod must handle a null value alongside the string
        /// form.
        /// </summary>
        private readonly FitMethod? _fitMethod;
        private readonly CurveFitWeightMethod _weightMethod;
        private readonly bool _hasAxisLogTransform;

        public CurveFitProperties(CurveTransformSettings cs)
            : this(cs.FactoryFitMethod, FitHelper.GetFitMethodFromFactoryStringMethod( cs.FactoryFitMethod)
            , FitHelper.GetWeightMethod(cs.FactoryWeightMethod), GetHasAxisTransform(cs)) {              
        }
        public CurveFitProperties(IFitInfo cs, bool hasAxisTransform) 
            : this(cs.FitMethodString, cs.UsedFitMethod, cs.WeightMethod, hasAxisTransform)
        { }

        public CurveFitProperties(string fitMethodStr, FitMethod? fitMethod, CurveFitWeightMethod weightMethod, bool hasLogTransform)
        {
            _fitMethodStr = fitMethodStr;
            _fitMethod = fitMethod;
            _weightMethod = weightMethod;
            _hasAxisLogTransform = hasLogTransform;
        }

        /// <summary>
        /// An axis counts as transformed only when its Specified flag is set and its value differs
        /// from the default. For example, if YTransformSpecified is false, Y counts as
        /// untransformed whatever YTransform holds.
        /// </summary>
        private static bool GetHasAxisTransform(CurveTransformSettings cs)
        {
            int x = cs.XTransformSpecified ? (int)cs.XTransform : 0;
            CurveLibraryFitLogType y = cs.YTransformSpecified ? cs.YTransform : CurveLibraryFitLogType.None;
            return x != 0 || y != CurveLibraryFitLogType.None;
        }        

        public bool HasAxisLogTransform { get { return _hasAxisLogTransform; } }

        public FitMethod? FitMethod { get { return _fitMethod; } }

        public string FitMethodStr { get { return _fitMethodStr; } }

        public CurveFitWeightMethod WeightMethod { get { return _weightMethod; } }
    }
}
