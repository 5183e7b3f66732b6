/*
 * Abstract base class for matrix transforms. The static Create factory picks a concrete subclass
 * from the transform definition's ClassName. The caller then sets the instance up through SetData,
 * SetReportGenerator, AddAdditionalData, the matrix-info adders and SetTransformInstanceNumber
 * before calling the abstract Perform. The shared state is the input and output matrix info lists,
 * the logger and the EvaluatorProvider. Protected helpers convert between zero-based position
 * indexes and the layout's one-based position numbers, split sample groups by the selected sample
 * types, check inputs against TransformsInformation and TransformRelevance, and write log lines
 * prefixed with the transform name. Dispose releases the EvaluatorProvider once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;
using NormeRex.MatrixTransform.Analysis.ProcessorData;
using NormeRex.MatrixTransform.Analysis.ReportContents;
using NormeRex.MatrixTransform.Analysis.TransformData;

namespace NormeRex.MatrixTransform.Analysis.Transforms
{
  public abstract class TransformBase : IDisposable
  {
    /// <summary>
    /// Zero leaves the instance number out of the log prefix built in WriteLog; any other value
    /// appears in parentheses after the class name.
    /// </summary>
    private int _transformInstanceNumber;
    /// <summary>
    /// Guards Dispose so that DisposeCore runs at most once.
    /// </summary>
    private bool _isDisposed;

    #region properties

    /// <summary>
    /// Only the first entry of each info list is read, for units, numeric formatting and the custom
    /// flag label, so the order in which AddInputMatrixInfo and AddOutputMatrixInfo are called
    /// matters.
    /// </summary>
    protected List<MatrixInfo> InputMatrixInfo { get; set; } = new List<MatrixInfo>();
    protected List<MatrixInfo> OutputMatrixInfo { get; set; } = new List<MatrixInfo>();
    /// <summary>
    /// SetData replaces this with the processor data's list by reference, so the transform and the
    /// processor share one list.
    /// </summary>
    protected List<string> UnknownSampleNames { get; set; } = new List<string>();
    protected List<DataPointReference> FlaggedData { get; set; } = new List<DataPointReference>();
    /// <summary>
    /// Holds a LoggerStub until SetData swaps in the processor data's logger, so log helpers called
    /// before setup still have a target.
    /// </summary>
    protected IAnalysisLogger Logger { get; set; } = new LoggerStub();

    /// <summary>
    /// Assigned only through SetReportGenerator; while it is unset, ConvertToReport returns null.
    /// </summary>
    protected Func<IEnumerable<IReportContent>, Report> ReportConverter { get; private set; }
    public string ContainerName { get; set; }
    public int ContainerIndex { get; set; }
    public int PlateIndex { get; set; }
    public int PlatesCount { get; set; }
    public int InputMatrixIndex { get; set; }
    public int TransformIndex { get; set; }
    public bool UsePlexContainers { get; set; }
    public bool IsRack { get; set; }
    protected Layout LayoutDetails { get; }
    /// <summary>
    /// Recomputed on every access, so it always follows the current ContainerIndex.
    /// </summary>
    protected Container Container => LayoutDetails.Containers[ContainerIndex];
    protected NormeRex.Analysis.Expressions.Evaluator GetEvaluator()
    {
      // EvaluatorProvider is assigned only in SetData, so calling this earlier dereferences null
      // and throws NullReferenceException.
      return EvaluatorProvider.GetEvaluator(PlateIndex);
    }


    /// <summary>
    /// Re-queried from the layout on each access for the current ContainerIndex.
    /// </summary>
    protected IEnumerable<SampleInfo> SampleGroups => LayoutDetails.SampleGroups(ContainerIndex);
    protected MatrixTransformAnalysisTransformsTransform Transform { get; }

    /// <summary>
    /// Null until AddAdditionalData is called.
    /// </summary>
    protected List<ITransformData> TransformData { get; private set; }

    internal TransformOutputData TransformOutputData { get; private set; }


    #endregion

    #region "internal properties"
    internal EvaluatorProvider EvaluatorProvider { get; private set; }
    internal string ProtocolAssayXmlFilePath { get; private set; }
    #endregion

    #region constructors

    /// <summary>
    /// Only transform is checked for null. Most helpers dereference LayoutDetails, so a null layout
    /// fails later when they run.
    /// </summary>
    protected TransformBase(MatrixTransformAnalysisTransformsTransform transform, Layout layoutDetails)
    {
      if (transform == null) throw new ArgumentNullException(nameof(transform));
      Transform = transform;
      LayoutDetails = layoutDetails;
    }

    #endregion


    #region factory

    /// <summary>
    /// Several class names share GroupStatTransform and differ only in the GroupStatType passed in.
    /// Any ClassName not listed throws ArgumentOutOfRangeException. A null transform throws
    /// NullReferenceException at the switch, before the constructor's own null check can run.
    /// </summary>
    public static TransformBase Create(MatrixTransformAnalysisTransformsTransform transform,
      Layout layoutDetails)
    {
      switch (transform.ClassName)
      {
        case ClassName.Percentage:
          return new Percentage(transform, layoutDetails);
        case ClassName.MatrixDifference:
          return new MatrixDifference(transform, layoutDetails);
        case ClassName.Factor:
          return new Factor(transform, layoutDetails);
        case ClassName.Expression:
          return new MatrixExpression(transform, layoutDetails);
        case ClassName.DualExpression:
          return new DualMatrixExpression(transform, layoutDetails);
        case ClassName.Average:
          return new GroupStatTransform(GroupStatType.Average, transform, layoutDetails);
        case ClassName.Median:
          return new GroupStatTransform(GroupStatType.Median, transform, layoutDetails);
        case ClassName.CV:
          return new GroupStatTransform(GroupStatType.PercentageCV, transform, layoutDetails);
        case ClassName.SD:
          return new GroupStatTransform(GroupStatType.StandardDeviation, transform, layoutDetails);
        case ClassName.Variance:
          return new GroupStatTransform(GroupStatType.Variance, transform, layoutDetails);
        case ClassName.Standard_Error_of_Mean:
          return new GroupStatTransform(GroupStatType.StandardErrorOfMean, transform, layoutDetails);
        case ClassName.AutoFlag:
          return new AutoFlag(transform, layoutDetails);
        case ClassName.AutoDilutionFactors:
          return new DilutionFactors(transform, layoutDetails);
        case ClassName.XYReductionAverage:
          return new XYInputTransforms.XYReductionAverage(transform, layoutDetails);
        case ClassName.XYReductionTotal:
          return new XYInputTransforms.XYReductionTotal(transform, layoutDetails);
        case ClassName.XYReductionPeak:
          return new XYInputTransforms.XYReductionPeak(transform, layoutDetails);
        case ClassName.XYReductionPeakFit:
          return new XYInputTransforms.XYReductionPeakFit(transform, layoutDetails);
        case ClassName.XYReductionMaximumSlope:
          return new XYInputTransforms.XYReductionMaximumSlope(transform, layoutDetails);
        case ClassName.XYReductionYAtX:
          return new XYInputTransforms.XYReductionYAtX(transform, layoutDetails);
        case ClassName.XYReductionXAtY:
          return new XYInputTransforms.XYReductionXAtY(transform, layoutDetails);
        case ClassName.XYReductionXBetweenY:
          return new XYInputTransforms.XYReductionXBetweenY(transform, layoutDetails);
        case ClassName.BlankCorrection:
          return new BlankCorrection(transform, layoutDetails);
        case ClassName.XYBlankCorrection:
          return new XYInputTransforms.XYBlankCorrection(transform, layoutDetails);
        case ClassName.XYExpression:
          return new XYInputTransforms.XYExpression(transform, layoutDetails);
        case ClassName.XYDualExpression:
          return new XYInputTransforms.XYDualExpression(transform, layoutDetails);
        case ClassName.XYReplicatesAverage:
          return new XYInputTransforms.XYReplicatesAverage(transform, layoutDetails);
        case ClassName.XYReplicatesFunction:
          return new XYInputTransforms.XYReplicatesFunction(transform, layoutDetails);
        case ClassName.XYFit:
          return new XYInputTransforms.XYFit(transform, layoutDetails);
        case ClassName.XYFitParameterReduction:
          return new XYInputTransforms.XYReductionFitParameter(transform, layoutDetails);
        case ClassName.XYOutlierRemoval:
          return new XYInputTransforms.XYOutlierRemoval(transform, layoutDetails);
        case ClassName.StdCurveFit:
          return new StandardCurveFit(transform, layoutDetails);
        case ClassName.StdCurveFitFromLibrary:
          return new StandardCurveFitFromLibrary(transform, layoutDetails);
        case ClassName.GeneralCurveFit:
          return new GeneralCurveFit(transform, layoutDetails);
        case ClassName.ReplicateOutlierRemoval:
          return new ReplicateOutlierRemoval(transform, layoutDetails);
        case ClassName.XYOutlierRemovalForHorizontal:
          return new XYInputTransforms.XYOutlierRemovalForHorizontal(transform, layoutDetails);
        case ClassName.DrcCurveFit:
          return new DoseResponseCurves(transform, layoutDetails);
        case ClassName.PositionExpression:
          return new PositionExpression(transform, layoutDetails);
        case ClassName.JoinTransform:
          return new XYInputTransforms.XYJoin(transform, layoutDetails);
        case ClassName.XYBaselineCorrection:
          return new XYInputTransforms.XYBaselineCorrection(transform, layoutDetails);
        case ClassName.SampleTypeExpression:
          return new ExpressionBySampleType(transform, layoutDetails);
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// The base returns null; only subclasses that override this supply a control.
    /// </summary>
    public virtual AnalysisControl CreateAnalysisControl(string id)
    {
      return null;
    }

    #endregion

    #region public - internal methods

    /// <summary>
    /// This method must be run before the transform is performed to set the current transform instance.  
    /// This allows diagnostics to identify which transform is being reported on when multiple
    /// transforms are defined.
    /// </summary>
    public void SetTransformInstanceNumber(int transformInstanceNumber)
    {
      _transformInstanceNumber = transformInstanceNumber;
    }

    public void SetReportGenerator(Func<IEnumerable<IReportContent>, Report> reportGenerator)
    {
      ReportConverter = reportGenerator;
    }

    /// <summary>
    /// Keeps the caller's list reference instead of copying it.
    /// </summary>
    public void AddAdditionalData(List<ITransformData> transformData)
    {
      TransformData = transformData;
    }

    /// <summary>
    /// Null entries are ignored, so the list holds only real infos, in the order they were added.
    /// </summary>
    public void AddInputMatrixInfo(MatrixInfo mi)
    {
      if (mi != null)
      {
        InputMatrixInfo.Add(mi);
      }
    }

    public void AddOutputMatrixInfo(MatrixInfo mi)
    {
      if (mi != null)
      {
        OutputMatrixInfo.Add(mi);
      }
    }

    public abstract IEnumerable<IMatrix<double>> Perform(IEnumerable<IMatrix<double>> inputMatrices,
      out IEnumerable<IReportContent> reportContent, out Dictionary<string, string> customFlagLabels);

    #endregion


    #region setup methods

    /// <summary>
    /// Pulls logger, sample names, flags, container flags and the plate count from the processor
    /// data, and builds a fresh EvaluatorProvider tied to this transform's ClassName. A null
    /// FlaggedDataPoints becomes an empty list, so FlaggedData is never null after this call.
    /// </summary>
    public void SetData(IProcessorData analysisProcessorData, TransformOutputData transformOutputData)
    {
      TransformOutputData = transformOutputData;
      Logger = analysisProcessorData.Logger;
      UnknownSampleNames = analysisProcessorData.UnknownSampleNames;
      FlaggedData = analysisProcessorData.FlaggedDataPoints ?? new List<DataPointReference>();
      UsePlexContainers = analysisProcessorData.Measurements.UsePlexContainers;
      PlatesCount = analysisProcessorData.Containers.Count;
      IsRack = analysisProcessorData.Measurements.IsRack;
      ProtocolAssayXmlFilePath = analysisProcessorData.ProtocolAssayXmlFilePath;
      EvaluatorProvider = new EvaluatorProvider(analysisProcessorData, transformOutputData, Transform.ClassName);
    }

    #endregion

    #region protected methods

    protected virtual IEnumerable<IReportContent> GetReportContent()
    {
      return Enumerable.Empty<IReportContent>();
    }

    /// <summary>
    /// Wraps the first output matrix's units for the current plate in parentheses. For example,
    /// "mg" gives "(mg)". Null or empty units, or no output info at all, give an empty string.
    /// </summary>
    protected string GetUnits()
    {
      var units = OutputMatrixInfo.FirstOrDefault()?.GetContainerMatrixInfo(PlateIndex).Units;
      return string.IsNullOrEmpty(units) ? string.Empty : $"({units})";
    }

    /// <summary>
    /// Prefixes a space only when units exist. For example, "(mg)" becomes " (mg)", and no units
    /// stay empty.
    /// </summary>
    protected string GetUnitsWithWiteSpace()
    {
      var units = GetUnits();
      return !string.IsNullOrEmpty(units) ? " " + units : string.Empty;
    }

    protected Report ConvertToReport(IEnumerable<IReportContent> content)
    {
      return ReportConverter?.Invoke(content);
    }

    /// <summary>
    /// Collects positions of groups that are marked used and whose type is among the selected
    /// sample types. The layout returns one-based position numbers, and subtracting 1 gives the
    /// zero-based indexes used elsewhere in this class, so position 1 becomes index 0.
    /// </summary>
    protected IEnumerable<int> GetAllUsedPosition()
    {
      var usedTypes = GetUsedTypes();

      return SampleGroups.Where(
          g => g.IsUsed &&
               usedTypes.Contains(g.TypeId))
        .SelectMany(
          g => Container.GetPositionIdsByTypeAndGroup(g, default(LayoutRowCountMeaning), 1))
        .Select(x => (int) x - 1);
    }

    /// <summary>
    /// The complement of GetAllUsedPosition: positions of groups that are either unused or of a
    /// type not selected, also shifted to zero-based indexes.
    /// </summary>
    protected IEnumerable<int> GetExcludedPosition()
    {
      var usedTypes = GetUsedTypes();

      return SampleGroups.Where(
          g => !g.IsUsed ||
               !usedTypes.Contains(g.TypeId))
        .SelectMany(
          g => Container.GetPositionIdsByTypeAndGroup(g, default(LayoutRowCountMeaning), 1))
        .Select(x => (int) x - 1);
    }

    /// <summary>
    /// Resolves the transform's configured sample types against the layout. The result is what the
    /// used, excluded and unused position helpers compare TypeId against.
    /// </summary>
    protected IEnumerable<int> GetUsedTypes() =>
      Transform.Settings.Types.ResolveSampleTypes(LayoutDetails, false, false);

    /// <summary>
    /// Returns the ids of the layout's sample types that are not among the selected types.
    /// </summary>
    protected IEnumerable<int> GetUnusedTypes()
    {
      var used = GetUsedTypes();
      return LayoutDetails.SampleTypes.Select(x => x.Id).Where(x => !used.Contains(x));
    }

    /// <summary>
    /// The choice depends on the matrix types. When the input matrix type sequence differs from the
    /// output sequence for this class name, the result is always Include, whatever the settings
    /// say. When they match and the setting was never specified, the result is Exclude. Otherwise
    /// the configured value is returned.
    /// </summary>
    protected virtual MatrixTransformAnalysisTransformsTransformSettingsExcludedResults GetExcludedResults()
    {
      if (!TransformRelevance.GetInputMatrixTypeForTransform(Transform.ClassName)
        .SequenceEqual(TransformRelevance.GetOutputMatrixTypeForTransform(Transform.ClassName)))
      {
        return MatrixTransformAnalysisTransformsTransformSettingsExcludedResults.Include;
      }

      else if (!Transform.Settings.ExcludedResultsSpecified)
      {
        return MatrixTransformAnalysisTransformsTransformSettingsExcludedResults.Exclude;
      }

      return Transform.Settings.ExcludedResults;
    }

    protected SampleInfo GetSample(int zPositionIndex)
    {
      // The zero-based index is shifted to a one-based position for the row and column lookup.
      // Subtracting 1 from each result gives the zero-based row and column that GetSampleAt
      // receives.
      return LayoutDetails.GetSampleAt(ContainerIndex, LayoutDetails.GetRowFromPos((uint) zPositionIndex + 1) - 1,
        LayoutDetails.GetColFromPos((uint) zPositionIndex + 1) - 1);
    }

    protected string GetSampleName(int zPositionIndex)
    {
      var sampleInfo = GetSample(zPositionIndex);
      return GetSampleName(sampleInfo);
    }

    /// <summary>
    /// Reports the one-based transform number, so TransformIndex 0 appears as transform 1, together
    /// with the display name registered for the ClassName.
    /// </summary>
    protected InvalidTransformConfigurationException GetInvalidTransformConfigurationException(string message)
    {
      return new InvalidTransformConfigurationException(message)
      {
        TransformName = TransformsInformation.DictionaryInfo[Transform.ClassName].DisplayName,
        TransformNumber = TransformIndex + 1
      };
    }

    protected string GetSampleName(SampleInfo sampleInfo)
    {
      // Passes the current plate, the plex-container flag and the shared unknown sample names, so
      // the name can vary by plate.
      return LayoutDetails.GetSampleName(sampleInfo, PlateIndex, UsePlexContainers, UnknownSampleNames);
    }

    /// <summary>
    /// Writes the same message to both the error log and the calculation log.
    /// </summary>
    protected void WriteToErrorAndCalculationLog(string error, string position = null, int zPosNum = -1)
    {
      WriteLog(error, true, true, position, zPosNum);
    }

    protected void WriteToErrorLog(string error, string position = null, int zPosNum = -1)
    {
      WriteLog(error, true, false, position, zPosNum);
    }

    protected void WriteToCalculationLog(string error, string position = null, int zPosNum = -1)
    {
      WriteLog(error, false, true, position, zPosNum);
    }

    /// <summary>
    /// When no position text is given but zPosNum is non-negative, the position id is derived from
    /// zPosNum + 1. For example, instance 2 at position A1 produces "In transform Factor (2) for
    /// A1: message". Each message is written at Summary level, and when both flags are false
    /// nothing is written.
    /// </summary>
    private void WriteLog(string error, bool isError, bool isCalculation, string position = null, int zPosNum = -1)
    {
      if (string.IsNullOrWhiteSpace(position) && zPosNum >= 0)
      {
        position = LayoutDetails.GetPositionId((uint) zPosNum + 1);
      }

      if (isCalculation & isError)
      {
        Logger.WriteCalculationAndErrorLog(
          $"In transform {Transform.ClassName} {(_transformInstanceNumber != 0 ? $"({_transformInstanceNumber}) " : "")}{(position != null ? $"for {position}" : "")}: {error}",
          AnalysisLoggerLevel.Summary);
        return;
      }

      if (isError)
      {
        Logger.WriteErrorLog(
            $"In transform {Transform.ClassName} {(_transformInstanceNumber != 0 ? $"({_transformInstanceNumber}) " : "")}{(position != null ? $"for {position}" : "")}: {error}",
          AnalysisLoggerLevel.Summary);
        return;
      }

      if (isCalculation)
      {
        Logger.WriteCalculationLog(
            $"In transform {Transform.ClassName} {(_transformInstanceNumber != 0 ? $"({_transformInstanceNumber}) " : "")}{(position != null ? $"for {position}" : "")}: {error}", AnalysisLoggerLevel.Summary);
      }
    }

    protected string FormatValueAsOutputMatxix(double value)
    {
      // With no output info, or no formatting set on it, null is passed, the same as
      // FormatValueAsDefault.
      return FormatHelper.Format(OutputMatrixInfo.Count > 0 ? OutputMatrixInfo[0]?.MatrixSetting?.NumericalFormatting : null, value);
    }

    /// <summary>
    /// Same as the overload above, but formats with the given culture.
    /// </summary>
    protected string FormatValueAsOutputMatxix(double value, System.Globalization.CultureInfo culture)
    {
      return FormatHelper.Format(OutputMatrixInfo.Count > 0 ? OutputMatrixInfo[0]?.MatrixSetting?.NumericalFormatting : null, value, culture);
    }

    protected string FormatValueAsInputMatxix(double value)
    {
      // Uses the first input matrix's formatting, or null when there is no input info.
      return FormatHelper.Format(InputMatrixInfo.Count > 0 ? InputMatrixInfo[0]?.MatrixSetting?.NumericalFormatting : null, value);
    }
   
    protected string FormatValueAsDefault(double value)
    {
      return FormatHelper.Format(null, value);
    }

    /// <summary>
    /// Keys are position ids for each zero-based index plus 1, and every value is the first output
    /// info's custom label, which may be null. The indexes must be distinct, because ToDictionary
    /// throws ArgumentException on a duplicate key.
    /// </summary>
    protected Dictionary<string, string> GetCustomFlagLabelDictionary(List<int> flaggedPositionsNums )
    {
      return flaggedPositionsNums.ToDictionary(
        x => LayoutDetails.GetPositionId((uint) x + 1),
        x => OutputMatrixInfo.FirstOrDefault()?.CustomFlagLabel);
    }
    /// <summary>
    /// Labels each flagged position, then also labels positions of used groups whose type is not
    /// selected. Positions already present are kept, so flagged entries win. Duplicate flagged
    /// indexes throw at Add.
    /// </summary>
    protected Dictionary<string, string> GetCustomFlagLabelDictionary(List<int> flaggedPositionsNums, IEnumerable<IMatrix<double>> inputMatrices )
    {
      var customFlagCollection = new Dictionary<string, string>();
     
      // Only one-dimensional inputs take part in the label decision; other matrix kinds are
      // ignored.
      var input1DMatices = inputMatrices.OfType<Matrix1D<double>>().ToList();

      foreach (var num in flaggedPositionsNums)
      {
        string positionId = LayoutDetails.GetPositionId((uint)num + 1);
        // A position gets an empty label unless some 1D input has a cell at this index that is not
        // flagged itself while its first element is flagged. With no 1D inputs, All is true, so
        // every flagged position gets an empty label.
        if (input1DMatices.All(x => !(!x[num].IsFlagged && (!x[num].FirstOrDefault()?.IsFlagged ?? false))))
        {
          customFlagCollection.Add(positionId, "");
        }
        else
        {
          customFlagCollection.Add(positionId, OutputMatrixInfo.FirstOrDefault()?.CustomFlagLabel);
        }
      }

      var usedTypes = GetUsedTypes();
     
      // This set covers only used groups of unselected types, unlike GetExcludedPosition, which
      // also includes unused groups.
      var excludedSampleGroups = SampleGroups.Where(s => s.IsUsed && !usedTypes.Contains(s.TypeId));
      foreach (var sampleInfo in excludedSampleGroups)
      {
        foreach (var position in Container
          .GetPositionIdsByTypeAndGroup(sampleInfo, default(LayoutRowCountMeaning), 1).ToList())
        {
          // These positions come from the layout already one-based, so they are passed to
          // GetPositionId without adding 1.
          var positionId = LayoutDetails.GetPositionId(position);
          if (customFlagCollection.ContainsKey(positionId))
            continue;

            customFlagCollection.Add(positionId, OutputMatrixInfo.FirstOrDefault()?.CustomFlagLabel);
        }
      }

      return customFlagCollection;
    }




    protected bool ValidateEvaluatorAndSettingsOfType<T>()
    {
      // Short-circuits: when the settings check fails, the evaluator is not checked, so only one
      // failure is logged.
      return ValidateSettingsOfType<T>() 
        && ValidateEvaluator();
    }
    protected bool ValidateSettingsOfType<T>()
    {
      // Fails both when Settings or its Item is null and when Item has another type, because "is
      // T" is false for null.
      if (!(Transform.Settings?.Item is T ))
      {
        WriteCalcErrorLogMatrixFlagged($"{Transform.ClassName} transform require specified settings.");
        return false;
      }
      return true;
    }
    protected bool ValidateEvaluator()
    {
      if (EvaluatorProvider == null)
      {
        // EvaluatorProvider is null only before SetData has run.
        WriteCalcErrorLogMatrixFlagged($"{GetType().Name} transform require Evaluator.");
        return false;
      }
      return true;
    }
    protected bool ValidateMatrixCountAndType(List<IMatrix<double>> matrices)
    {
      // The count is checked first, so an empty list passes only when the class name expects zero
      // inputs.
      if (!ValidateMatrixCount(matrices))
      {
        return false;
      }

      if (matrices.Count == 0)
        return true;

      var matricesTypes = GetMatricesTypes(matrices).ToList();
      var supportMatrixTypes = TransformRelevance.GetInputMatrixTypeForTransform(Transform.ClassName);
      // Compares the types position by position, so the count, the order and any repeated types
      // must match.
      if (!matricesTypes.SequenceEqual(supportMatrixTypes))
      {
        WriteCalcErrorLogMatrixNotCreated($"{GetType().Name} transform support only {string.Join(", ", supportMatrixTypes)} data type.");
        return false;
      }
      return true;
    }
    /// <summary>
    /// Cells recognized as CellContentType.Matrix map to Matrix, and every other cell kind maps to
    /// Matrix1D.
    /// </summary>
    private IEnumerable<assayMatrixType> GetMatricesTypes(List<IMatrix<double>> matrices)
    {
      return matrices.Select(matrix =>
        matrix.RecognizeCellType() == CellContentType.Matrix
          ? assayMatrixType.Matrix
          : assayMatrixType.Matrix1D);
    }

    protected bool ValidateMatrixCount(List<IMatrix<double>> matrices)
    {
      // The required count is the number of input matrix types registered for this class name.
      var count = TransformsInformation.DictionaryInfo[Transform.ClassName].InputMatrixTypes.Count;
      if (matrices.Count != count)
      {
        WriteCalcErrorLogMatrixNotCreated($"{GetType().Name} transform require {count} input matrix.");
        return false;
      }
      return true;
    }


    /// <summary>
    /// Appends "Output matrix was not created." and writes the message to both logs with no
    /// position.
    /// </summary>
    protected void WriteCalcErrorLogMatrixNotCreated(string errorMessage)
    {
      WriteToErrorAndCalculationLog($"{errorMessage} Output matrix was not created.");
    }
    /// <summary>
    /// Appends "Output matrix values are flagged." and writes the message to both logs.
    /// </summary>
    protected void WriteCalcErrorLogMatrixFlagged(string errorMessage)
    {
      WriteToErrorAndCalculationLog($"{errorMessage} Output matrix values are flagged.");
    }



    #endregion

    public void Dispose()
    {
      if (!_isDisposed)
      {
        // DisposeCore runs before the flag is set. An override of DisposeCore should call the base
        // method so the EvaluatorProvider is still released.
        GC.SuppressFinalize(this);
        DisposeCore();
        _isDisposed = true;
      }
    }
    protected virtual void DisposeCore()
    {
      // Nothing is released when SetData never ran, because EvaluatorProvider is then null.
      EvaluatorProvider?.Dispose();
    }
  }
}
