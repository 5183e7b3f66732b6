using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Fitting;

namespace App.Concentrations
{
    /// <summary>
    /// The inputs needed to fit a curve and predict values from it
    /// </summary>
    internal interface ICurveFitInputs
    {
        Matrix1D<double> InputMatrix { get; }
        /// <summary>
        /// Index of the Z container the input matrix is taken from.
        /// </summary>
        int ZContainerIndex { get; }
        ITransformCurveFit TransformCurveFit { get; }
        IMatrixFacade OutputMatrix { get; }
        /// <summary>
        /// Layout used when fitting the curve and predicting from it.
        /// </summary>
        Layout Layout { get; }
        CurveFitCalculateFrom CalculateFrom { get; }
        /// <summary>
        /// Settings applied when predicting values from the fitted curve.
        /// </summary>
        GeneralCurveFitSettingsPredictInput PredictInput { get; }
    }
}
