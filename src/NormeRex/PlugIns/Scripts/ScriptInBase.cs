using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using static NormeRex.Data.Helpers.EnumerableExtensions;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns.Expressions;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Interfaces;

namespace NormeRex.PlugIns.Scripts
{
  /// <summary>
  /// Base class for scripting object.
  /// </summary>
  public abstract class ScriptInBase : MarshalByRefObject, IScriptIn
  {
    private readonly IProcessorData mProcessorData;

    private readonly IEvaluatorFacade mEvaluatorFacade;
    private readonly LayoutWrapper mLayout;

    /// <summary>
    /// Initializes a new instance of the <see cref="ScriptInBase"/> class.
    /// </summary>
    protected ScriptInBase(IProcessorData processorData, IEvaluatorFacade evaluatorFacade)
    {
      mProcessorData = processorData;
      mEvaluatorFacade = evaluatorFacade;
      mLayout = new LayoutWrapper(processorData);
      // Filtering is deferred until Raw or Calc is first read, then the array is cached and
      // reused.
      mRawLazyGetter = new Lazy<IMatrixFacade[]>(() => ProcessorData.MatricesInfo.Where(m => m.IsRaw).ToArray());
      mCalcLazyGetter = new Lazy<IMatrixFacade[]>(() => ProcessorData.MatricesInfo.Where(m => !m.IsRaw).ToArray());
      // Containers must be non-null here, while FieldData may be null and leaves the id list null.
      mMatricesIds = ProcessorData.Containers.NamesOfMatrices;
      mFieldDataIds = ProcessorData.FieldData?.NamesOfMatrices;
    }

    /// <summary>
    /// Extended class provides processor information.
    /// </summary>
    protected IProcessorData ProcessorData => mProcessorData;
    protected abstract bool IsPluginMta { get; }
    protected abstract int DefaultEvaluatorUContainerIndex { get; }
    public abstract IAssayDetails AssayDetails { get; }

    protected IEvaluatorFacade EvaluatorFacade => mEvaluatorFacade;

    public Version MADVersion
    {
      get
      {
        // Assembly.Load throws if the assembly cannot be found, so the null check does not cover
        // that case.
        var assembly = System.Reflection.Assembly.Load("NormeRex.AssayPackageManager");

        return assembly?.GetName().Version;
      }
    }

    /// <summary>
    /// Layout information.
    /// </summary>
    public ILayoutWrapper Layout => mLayout;

    /// <summary>
    /// PMC's information.
    /// </summary>
    public Containers<double> Containers => ProcessorData.Containers;

    /// <summary>
    /// Supported measurements information.
    /// </summary>
    public SupportedMeasurements Measurements => ProcessorData.Measurements;

    /// <summary>
    /// List of raw matrices.
    /// </summary>
    /// <exception cref="PropertyNotAvailableException">Available for MTA protocols only.</exception>
    public IMatrixFacade[] Raw
    {
      get
      {
        if (!IsPluginMta)
          throw new PropertyNotAvailableException("Raw matrices available only for MTA protocols.");

        return mRawLazyGetter.Value;
      }
    }

    /// <summary>
    /// List of calculated matrices.
    /// </summary>
    /// <exception cref="PropertyNotAvailableException">Available for MTA protocols only.</exception>
    public IMatrixFacade[] Calc
    {
      get
      {
        if (!IsPluginMta)
          throw new PropertyNotAvailableException("Calculated matrices available only for MTA protocols.");

        return mCalcLazyGetter.Value;
      }
    }

    private readonly Lazy<IMatrixFacade[]> mRawLazyGetter;
    private readonly Lazy<IMatrixFacade[]> mCalcLazyGetter;
    private readonly List<string> mMatricesIds;
    private readonly List<string> mFieldDataIds;

    /// <summary>
    /// List of matrix ids.
    /// </summary>
    public List<string> MatrixIds => mMatricesIds;

    public List<string> FieldDataIds
    {
      get
      {
        if (!IsPluginMta)
          throw new PropertyNotAvailableException("Current protocol doesn't contain field data.");

        return mFieldDataIds;
      }
    }

    public FieldContainers FieldData
    {
      get
      {
        if (!IsPluginMta)
          throw new PropertyNotAvailableException("Current protocol doesn't contain field data.");

        return ProcessorData.FieldData;
      }
    }

    public int MatrixIndexFromMatrixId(string matrixId)
    {
      // The index counts only non-field-data raw matrices and is -1 style output of IndexWhere
      // when absent; comparison ignores case under the current culture.
      var index = Raw.Where(m => m.Type != MatrixType.Field).IndexWhere(m => m.Id.Equals(matrixId, StringComparison.CurrentCultureIgnoreCase));

      return index;
    }

    public int MatrixIndexFromFieldId(string matrixId)
    {
      // Field-data indexes are counted among field-data raw matrices only, so they overlap with
      // MatrixIndexFromMatrixId values.
      var index = Raw.Where(m => m.Type == MatrixType.Field).IndexWhere(m => m.Id.Equals(matrixId, StringComparison.CurrentCultureIgnoreCase));

      return index;
    }

    /// <summary>
    /// Gets matrix name (as appears in MAE/MAD).
    /// </summary>
    /// <param name="matrixId">Matrix identifier.</param>
    /// <returns>Matrix name.</returns>
    public string GetMatrixName(string matrixId)
    {
      return AssayDetails.GetMatrixName(matrixId);
    }

    /// <summary>
    /// Gets value for well.
    /// If the well content is a replicated, the values are separated with commas. 
    /// All transformations (curve fit, binding, etc.) would be applied.
    /// </summary>
    /// <param name="sampleInfo">Info.</param>
    /// <param name="containerIndex">Container index (from '0').</param>
    /// <param name="matrixIndex">Matrix index (from '0').</param>
    public string GetSampleValue(SampleInfo sampleInfo, int containerIndex, int matrixIndex)
    {
      // Argument order differs from AssayDetails, which takes the matrix index before the
      // container index.
      return AssayDetails.GetSampleValue(sampleInfo, matrixIndex, containerIndex);
    }

    /// <summary>
    /// Evaluate expression.
    /// </summary>
    /// <param name="expression">Expression.</param>
    /// <param name="uMatrixIndex">Matrix index (from '1').</param>
    /// <param name="uContainerNum">Container number (from '1').</param>
    /// <returns>Expression evaluation result.</returns>
    public double Evaluate(string expression, int uMatrixIndex, int? uContainerNum = null)
    {
      // Both arguments are one-based and shifted to zero-based; e.g. uMatrixIndex 1 and
      // uContainerNum 2 select matrix 0 in container 1.
      var evaluator =
          EvaluatorFacade.GetEvaluator().ForContainer((uContainerNum ?? DefaultEvaluatorUContainerIndex) - 1)
          .ForMatrix(uMatrixIndex - 1, MatrixFieldType.Main);

      // A null evaluator means the protocol has not been calculated yet.
      if (evaluator == null)
        throw new NotSupportedException($"Evaluate method is unavailable for assay protocol. Calculate it and try again.");

      double res = 0;
      var hasError = evaluator.Evaluate(expression, out res);

      // A non-empty string from the evaluator is an error message and is rethrown; otherwise res
      // holds the result.
      if (!string.IsNullOrEmpty(hasError))
        throw new Exception(hasError);
      else
        return res;
    }

    public abstract void Commit();
  }
}
