/*
 * Creates transform curve fits, either from a parameters bundle with a logger or directly from
 * data and a fit-method string, and applies constraints to a created fit.
 */
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.CalculationLogging;
using System.Collections.Generic;

namespace NormeRex.PlugIns.Fitting
{
    public interface ITransformCurveFitFactory
    {
        ITransformCurveFit Create(TransformCurveFitParameters parameters, ICalculationLoggerBase logger);
        ITransformCurveFit Create(
            CurveFitData curveFitData,
            string fitMethod,
            Weights weightMethod = null,
            string equationInverse = null);

        /// <summary>
        /// The index order here is container then transform, which is the reverse of the
        /// TransformCurveFitParameters constructor.
        /// </summary>
        void ApplyConstraints(ITransformCurveFit fit,
                              int zContainerIndex,
                              int zTransformIndex,
                              ClassName className,
                              IReadOnlyList<Constraint> constraints,
                              ICalculationLoggerBase logger);
    }
}
