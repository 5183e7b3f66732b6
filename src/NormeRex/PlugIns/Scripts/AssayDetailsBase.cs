using System;
using System.Linq;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.Scripts
{
  /// <summary>
  /// Provides binding information for assay script.
  /// </summary>
  public abstract class AssayDetailsBase : MarshalByRefObject, IAssayDetails
  {
    #region Private Members 

    readonly IProcessorData mProcessorData;
    private readonly IEvaluatorFacade mEvaluatorFacade;

    private IProcessorData ProcessorData => mProcessorData;

    #endregion
    #region Protected Members

    protected abstract bool IsPluginMta { get; }

    #endregion
    #region Abstract Members

    public abstract string AssayProtocolFilePath { get; }

    public abstract void SetTransform(int uTransformIndex, Transform transform);

    public abstract void UpdateMTAConfig(MatrixTransformAnalysis mta);

    #endregion
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="AssayDetailsBase"/> class.
    /// </summary>
    protected AssayDetailsBase
      (IProcessorData processorData, IEvaluatorFacade evaluatorFacade)
    {
      mProcessorData = processorData ??
        throw new ArgumentNullException(nameof(processorData));
      mEvaluatorFacade = evaluatorFacade ??
        throw new ArgumentNullException(nameof(evaluatorFacade));
    }

    #endregion
    #region Public Properties

    public NormeRex.Data.Layout.LayoutDetails.Layout LayoutDetails => ProcessorData.LayoutDetails;
    public Containers<double> Containers => ProcessorData.Containers;

    /// <summary>
    /// Extended class provides measurements information.
    /// </summary>
    public SupportedMeasurements Measurements => ProcessorData.Measurements;

    /// <summary>
    /// References to transforms.
    /// </summary>
    public MatrixTransformAnalysis MatrixTransformAnalysis
    {
      get
      {
        // Only MTA protocols expose the transform analysis; GetTransform, GetTransformType and
        // GetTransformsByType all go through this getter and throw the same way.
        if (!IsPluginMta)
          throw new NotSupportedException("Property MatrixTransformAnalysis available for MTA protocols only.");

        return ProcessorData.MatrixTransformAnalysis;
      }
    }

    public IEvaluatorFacade EvaluatorFacade
    {
      get
      {
        // GetSampleValue reads this property, so on a non-MTA protocol it throws here rather than
        // returning an empty string.
        if (!IsPluginMta)
          throw new NotSupportedException("Property EvaluatorFacade available for MTA protocols only.");

        return mEvaluatorFacade;
      }
    }

    #endregion
    #region Public methods

    /// <summary>
    /// Returns MTA transform using transform index.
    /// </summary>
    /// <param name="uTransformIndex">Unique (among different transformations) index assigned to transformation.<br>Valid range: 1 -  over 1000.</br>
    /// <b>Special values:</b><br>1   - for one way calculation.</br></param>
    /// <returns>Transform instance.</returns>
    /// <exception cref="NotSupportedException">Available for MTA protocols only.</exception>
    public Transform GetTransform(int uTransformIndex)
    {
      return MatrixTransformAnalysis.GetTransform(uTransformIndex);
    }

    public ClassName GetTransformType(int uTransformIndex)
    {
      return MatrixTransformAnalysis.GetTransformType(uTransformIndex);
    }

    /// <summary>
    /// Gets transforms of selected type.
    /// </summary>
    /// <param name="transformType">Transform type.</param>
    /// <returns>Transforms of selected type.</returns>
    public Transform[] GetTransformsByType(ClassName transformType)
    {
      return MatrixTransformAnalysis.GetTransformsByType(transformType);
    }

    /// <summary>
    /// Gets value for well.
    /// If the well content is a replicated, the values are separated with commas. 
    /// All transformations (curve fit, binding, etc.) would be applied.
    /// </summary>
    /// <param name="info">Well info.</param>
    /// <param name="matrixIndex">Matrix index (from '0').</param>
    /// <param name="containerIndex">Container index (from '0').</param>
    public string GetSampleValue(SampleInfo info, int matrixIndex, int containerIndex)
    {
      // matrixIndex is zero-based and is applied to the numeric matrices only, not to the full
      // matrix list.
      var matrix = ProcessorData.MatricesInfo.Numeric[matrixIndex];

      var xyDataDisplayType = XYDataDisplayType.Curve;
      var scanDataDisplayType = ScanDataDisplayType.Spectrum;
      // Curve and Spectrum are fixed, so scripts always get values as shown in those display
      // types.
      var cell = EvaluatorFacade?.CalculateCellValue(info, containerIndex, matrix, xyDataDisplayType, scanDataDisplayType);

      // A cell without replicates yields an empty string instead of throwing.
      if (cell?.Reps == null)
        return string.Empty;

      // Replicates are joined with a comma and a space, e.g. replicates 1.2 and 1.5 give "1.2,
      // 1.5".
      return string.Join(", ", cell.Reps.Select(r => r.Value));
    }

    public string GetMatrixName(string matrixId)
    {
      // An unknown id falls back to the id itself, so callers always get a non-null name when the
      // id is non-null.
      return ProcessorData.MatricesInfo.Contains(matrixId)
        ? ProcessorData.MatricesInfo[matrixId].Name
        : matrixId;
    }

    #endregion
  }
}
