/*
 * Bundles the inputs for a curve-fit prediction into one object exposed through ICurveFitInputs:
 * an input vector, a z container index, a transform, an output matrix facade, a layout, a
 * calculate-from setting and predict-input settings. The constructor stores each argument in a
 * readonly field, and each property returns its field unchanged, so every consumer sees the same
 * values for the object's lifetime.
 */
namespace App.Concentrations {
    using System;

    using static NormeRex.Data.Layout.LayoutDetails;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Fitting;



internal class CurveFitPredictor : ICurveFitInputs
{
    private readonly Matrix1D<double> inputMatrix;
    private readonly int zContainerIndex;
    private readonly ITransformCurveFit transformCurveFit;
    private readonly IMatrixFacade outputMatrix;
    private readonly Layout layout;
    private readonly CurveFitCalculateFrom calculateFrom;
    private readonly GeneralCurveFitSettingsPredictInput predictInput;


    public CurveFitPredictor(Matrix1D<double> inputMatrix,
                                    int zContainerIndex,
                                    ITransformCurveFit transformCurveFit,
                                    IMatrixFacade outputMatrix,
                                    Layout layout, CurveFitCalculateFrom calculateFrom, GeneralCurveFitSettingsPredictInput predictInput)
    {
        // Four arguments must be non-null (inputMatrix, transformCurveFit, outputMatrix and
        // layout), and each check throws ArgumentNullException naming the parameter.
        if (inputMatrix == null)
            throw new ArgumentNullException("inputMatrix");
        this.inputMatrix = inputMatrix;
        // The index is stored without a range check against inputMatrix or layout, so callers must
        // pass a valid one.
        this.zContainerIndex = zContainerIndex;
        this.transformCurveFit = transformCurveFit ?? throw new ArgumentNullException("transformCurveFit");
        this.outputMatrix = outputMatrix ?? throw new ArgumentNullException("outputMatrix");
        this.layout = layout ?? throw new ArgumentNullException("layout");
        // calculateFrom and predictInput are kept exactly as passed, with no validation.
        this.calculateFrom = calculateFrom;
        this.predictInput = predictInput;
    }


    /// <summary>
    /// Returns the instance given to the constructor, not a copy, so changes made through it reach
    /// every reader.
    /// </summary>
    public Matrix1D<double> InputMatrix
    {
        get
        {
            return inputMatrix;
        }
    }

    public int ZContainerIndex
    {
        get
        {
            return zContainerIndex;
        }
    }

    public ITransformCurveFit TransformCurveFit
    {
        get
        {
            return transformCurveFit;
        }
    }

    public IMatrixFacade OutputMatrix
    {
        get
        {
            return outputMatrix;
        }
    }

    public Layout Layout
    {
        get
        {
            return layout;
        }
    }

    public CurveFitCalculateFrom CalculateFrom
    {
        get
        {
            return calculateFrom;
        }
    }

    public GeneralCurveFitSettingsPredictInput PredictInput
    {
        get
        {
            return predictInput;
        }
    }
}
}
