/*
 * Immutable bundle of the input data, fit settings and the two z indices passed to
 * ITransformCurveFitFactory.Create. Each value is set once in the constructor and only read
 * afterwards.
 */
using NormeRex.CurveFits.Data;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.Fitting
{
    public class TransformCurveFitParameters
    {
        private readonly CurveFitData curveFitData;
        private readonly IFitSettings fitSettings;
        private readonly int zTransformIndex;
        private readonly int zContainerIndex;

        /// <summary>
        /// Takes the transform index before the container index. Both are ints, so swapping them
        /// still compiles.
        /// </summary>
        public TransformCurveFitParameters(CurveFitData inputFitData, IFitSettings fitSettings, int zTransformIndex, int zContainerIndex)
        {
            this.curveFitData = inputFitData;
            this.fitSettings = fitSettings;
            this.zTransformIndex = zTransformIndex;
            this.zContainerIndex = zContainerIndex;
        }

        public CurveFitData InputFitData => this.curveFitData;
        public IFitSettings FitSettings => this.fitSettings;
        public int ZTransformIndex => this.zTransformIndex;
        public int ZContainerIndex => this.zContainerIndex;
    }
}
