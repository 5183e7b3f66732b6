/*
 * Immutable outcome of a transform curve fit. On success it holds goodness measures, fitted
 * parameters and transformed data; on failure it holds a message. The constructor is private, so
 * every instance comes from Success or Failed.
 */
using NormeRex.CurveFits.Data;

namespace NormeRex.PlugIns.Fitting
{
    public class TransformCurveFitResult
    {
        private readonly bool isSuccess;
        private readonly string errorMessage;
        private readonly GoodnessMeasures goodnessMeasures;
        private readonly FitParameters fitParameters;
        private readonly CurveFitData dataTransformed;

        private TransformCurveFitResult(GoodnessMeasures goodnessMeasures,
                                        FitParameters fitParameters,
                                        CurveFitData dataTransformed,
                                        bool isSuccess, 
                                        string errorMessage)
        {
            this.isSuccess = isSuccess;
            this.errorMessage = errorMessage;
            this.goodnessMeasures = goodnessMeasures;
            this.fitParameters = fitParameters;
            this.dataTransformed = dataTransformed;
        }

        public bool IsSuccess => this.isSuccess;
        public string ErrorMessage => this.errorMessage;

        public GoodnessMeasures GoodnessMeasures => this.goodnessMeasures;

        public FitParameters FitParameters => this.fitParameters;

        public CurveFitData DataTransformed => this.dataTransformed;

        /// <summary>
        /// Sets ErrorMessage to an empty string rather than null, so callers can test IsSuccess
        /// instead of checking the message.
        /// </summary>
        public static TransformCurveFitResult Success(
            GoodnessMeasures goodnessMeasures,
            FitParameters fitParameters,
            CurveFitData dataTransformed)
        {
            return new TransformCurveFitResult(goodnessMeasures, fitParameters, dataTransformed, true, string.Empty);
        }

        /// <summary>
        /// Leaves GoodnessMeasures, FitParameters and DataTransformed null, so callers must check
        /// IsSuccess before reading them.
        /// </summary>
        public static TransformCurveFitResult Failed(string errorMessage)
        {
            return new TransformCurveFitResult(null, null, null, false, errorMessage);
        }
    }
}
