/*
 * Runs a configured matrix-transform analysis over the active containers and packages what it
 * produces. Process sets the culture, validates field data and macro settings, unifies
 * not-measured positions and registers any custom functions returned by an optional start script.
 * It then applies each configured transform to every active container in turn. Report content is
 * appended to the shared session data, and chart controls go to the context's analysis outputs.
 * Only after all transforms have run are the CSV report, the analysis report and the evaluation
 * results built from the same processor data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Helpers;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.Analysis.Core.Generators;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Analysis.Core.Transforms;
using NormeRex.Analysis.Core.TransformContentGeneration;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.Scripting;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.TransformDataCaching;
using Xml = NormeRex.Data.Xml;
using TransformReportContent = NormeRex.Analysis.Core.TransformContentGeneration.TransformReportContent;
using static MoreLinq.Extensions.DistinctByExtension;

namespace NormeRex.Analysis.Core
{
  public class MatrixTransformAnalysisProcessor
  {
    private readonly ICalculationLogger calculationLogger;
    private readonly IAnalysisDependencies analysisDependencies;
    private readonly IAnalysisContext analysisContext;
    private readonly IGeneratorContext generatorContext;
    private readonly ITransformFactory transformFactory;
    private readonly ITransformInclusionFactory transformInclusionFactory;
    private readonly ITransformReportGeneratorFactory transformReportGeneratorFactory;
    private readonly IReportGeneratorFactory reportGeneratorFactory;
    private readonly IReportConverter reportConverter;
    private readonly AnalysisSessionData analysisSessionData;

    /// <summary>
    /// Every dependency is required, and a null argument throws ArgumentNullException with its
    /// name, so no other member null-checks these fields.
    /// </summary>
    public MatrixTransformAnalysisProcessor(ICalculationLogger calculationLogger,
      IAnalysisDependencies analysisDependencies, IAnalysisContext analysisContext, IGeneratorContext generatorContext,
      ITransformFactory transformFactory, ITransformInclusionFactory transformInclusionFactory,
      ITransformReportGeneratorFactory transformReportGeneratorFactory, IReportGeneratorFactory reportGeneratorFactory,
      IReportConverter reportConverter, AnalysisSessionData analysisSessionData)
    {
      this.calculationLogger = calculationLogger ?? throw new ArgumentNullException(nameof(calculationLogger));
      this.analysisDependencies =
        analysisDependencies ?? throw new ArgumentNullException(nameof(analysisDependencies));
      this.analysisContext = analysisContext ?? throw new ArgumentNullException(nameof(analysisContext));
      this.generatorContext = generatorContext ?? throw new ArgumentNullException(nameof(generatorContext));
      this.transformFactory = transformFactory ?? throw new ArgumentNullException(nameof(transformFactory));
      this.transformInclusionFactory =
        transformInclusionFactory ?? throw new ArgumentNullException(nameof(transformInclusionFactory));
      this.transformReportGeneratorFactory = transformReportGeneratorFactory ??
                                             throw new ArgumentNullException(nameof(transformReportGeneratorFactory));
      this.reportGeneratorFactory =
        reportGeneratorFactory ?? throw new ArgumentNullException(nameof(reportGeneratorFactory));
      this.reportConverter = reportConverter ?? throw new ArgumentNullException(nameof(reportConverter));
      this.analysisSessionData = analysisSessionData ?? throw new ArgumentNullException(nameof(analysisSessionData));
    }

    private ICalculationLogger CalculationLogger
    {
      get { return this.calculationLogger; }
    }

    private IAnalysisDependencies AnalysisDependencies
    {
      get { return this.analysisDependencies; }
    }

    private IAnalysisContext Context
    {
      get { return this.analysisContext; }
    }

    private IGeneratorContext GeneratorContext
    {
      get { return this.generatorContext; }
    }

    /// <summary>
    /// Charts added while transforms run are stored here and read back at the end of Process, so
    /// this must stay the same object that AddAnalysisControl writes to.
    /// </summary>
    private AnalysisOutputs AnalysisOutputs
    {
      get { return Context.TransformOutputs; }
    }

    private IProcessorData ProcessorData
    {
      get { return Context.ProcessorData; }
    }

    private SupportedMeasurements Measurements
    {
      get { return ProcessorData.Measurements; }
    }

    private Containers<double> Containers
    {
      get { return ProcessorData.Containers; }
    }

    private FieldContainers FieldContainers
    {
      get { return ProcessorData.FieldData; }
    }

    /// <summary>
    /// Only active containers are listed; if this is empty, ValidateSourceData throws before any
    /// transform runs.
    /// </summary>
    private IReadOnlyList<int> ContainerIndices
    {
      get { return ProcessorData.ActiveContainerIndices; }
    }

    private LayoutDetails.Layout Layout
    {
      get { return ProcessorData.LayoutDetails; }
    }

    private MatrixTransformAnalysis MatrixTransformAnalysis
    {
      get { return ProcessorData.MatrixTransformAnalysis; }
    }

    private IMatrixCollection MatricesInfo
    {
      get { return ProcessorData.MatricesInfo; }
    }

    private ITransformFactory TransformFactory
    {
      get { return this.transformFactory; }
    }

    private ITransformInclusionFactory TransformInclusionFactory
    {
      get { return this.transformInclusionFactory; }
    }

    private ITransformReportGeneratorFactory TransformReportGeneratorFactory
    {
      get { return this.transformReportGeneratorFactory; }
    }

    private IReportGeneratorFactory ReportGeneratorFactory
    {
      get { return this.reportGeneratorFactory; }
    }

    private IReportConverter ReportConverter
    {
      get { return this.reportConverter; }
    }

    private AnalysisSessionData AnalysisSessionData
    {
      get { return this.analysisSessionData; }
    }

    public AnalysisResult Process()
    {
      // The CultureChanger is disposed when this block exits, whether it finishes normally or a
      // step throws, so its effect is limited to this run.
      using (new CultureChanger())
      {
        Context.AdjustCulture();

        // Validation comes before UnifyNotMeasuredPositions and the transforms, so bad numeric
        // field data or duplicate macro names stop the run before any container data is changed.
        ValidateFieldData();
        ValidateSettings();

        Containers.UnifyNotMeasuredPositions();

        ReportElementMacrosHelper.SetContainersName(ProcessorData.ContainerIDsNames,
          ProcessorData.Measurements.UsePlexContainers);

        // Custom functions from the start script are registered before ProcessContainers, so they
        // are already in place when the first transform executes.
        RegisterCustomFunctions();

        ProcessContainers();

        // The CSV report, the analysis report and the evaluation results are built only after
        // every transform has run, so each one reflects the final container data.
        string csvReport = GenerateCsvReport();

        AnalysisReport analysisReport = GenerateAnalysisReport();

        EvaluationResults evaluationResults = GenerateEvaluationResults();

        // The logger is exported last, so the export includes entries written by the script, the
        // transforms and the report generators.
        return new AnalysisResult(csvReport, evaluationResults, analysisReport.Report, analysisReport.Images,
          analysisReport.AnalysisCharts,
          AnalysisOutputs.AnalysisCharts.Select(kvp => kvp.Value).ToArray(), CalculationLogger.Export());
      }
    }

    #region Script execution

    private void RegisterCustomFunctions()
    {
      IReadOnlyList<CustomFunctionDefinition> functions = ExecuteCalculationStartedScript();
      Context.RegisterCustomFunctions(functions);
    }

    private IReadOnlyList<CustomFunctionDefinition> ExecuteCalculationStartedScript()
    {
      // The comparison with true treats a missing script (the null from ?.) the same as one that
      // cannot execute; in both cases null is returned and passed on to RegisterCustomFunctions.
      if (AnalysisDependencies.CalculationStartedScript?.CanExecute() != true)
        return null;

      // The same logger part goes to both the evaluator facade and the script, so everything the
      // script run logs is written to the part opened here.
      var loggerPart = CalculationLogger.Write("Execution of a script of type 'CalculationStarted' started");
      CustomFunctionDefinition[] calculationStartedSriptCustomFunctions = AnalysisDependencies.CalculationStartedScript.Execute(
        ProcessorData,
        new EvaluatorFacade(GeneratorContext, loggerPart),
        loggerPart);
      loggerPart.Write("Script execution completed");
      return calculationStartedSriptCustomFunctions;
    }

    #endregion

    #region Validation

    private void ValidateFieldData()
    {
      ValidateContainerFieldData();
      ValidateSourceData();
    }

    private void ValidateContainerFieldData()
    {
      // Field data is optional; without it there is nothing to check.
      if (FieldContainers == null)
        return;

      foreach (Container<string> fieldContainer in FieldContainers)
      {
        // The i-th field matrix of each container is checked against the i-th entry of
        // Measurements.FieldMatrices, so both must list the fields in the same order. Only fields
        // declared as numeric are checked.
        for (int i = 0; i < fieldContainer.Count; i++)
        {
          Matrix1D<string> fieldData = fieldContainer[i].As1D();
          Xml.Matrix fieldDefinition = Measurements.FieldMatrices[i];
          if (fieldDefinition.FieldType != MatrixFieldType.Numeric)
            continue;

          for (int j = 0; j < fieldData.NumPositions; j++)
          {
            if (!IsValidNumeric(fieldData[j]))
            {
              // Positions are reported 1-based, so j = 0 is shown as the id of position 1.
              throw new CommonConfigurationException(
                "Field data \"" + fieldDefinition.Name + "\" for position " + Layout.GetPositionId((uint) (j + 1)) +
                " is invalid, numeric data is expected.");
            }
          }
        }
      }
    }

    /// <summary>
    /// A position with no points, or a single point without a value, counts as valid, and more than
    /// one point counts as invalid. A single value must parse with the invariant culture and
    /// NumberStyles.Float, so "1.5e3" passes while "1,5" fails.
    /// </summary>
    private static bool IsValidNumeric(Position1D<string> position)
    {
      if (!position.HasPoints)
        return true;

      if (position.NumPoints != 1)
        return false;

      return position[0].HasValue ? 
        Double.TryParse(position[0].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result) : true;
    }

    private void ValidateSourceData()
    {
      if (!ContainerIndices.Any())
        throw new AllContainersExcludedException(Measurements);
    }

    private void ValidateSettings()
    {
      // DistinctBy keeps one macro per name, so a smaller count means a duplicate name. For
      // example, names A, B, A give 2 distinct against 3 configured, which throws. Null Macros
      // skips the check.
      IEnumerable<MatrixTransformAnalysisMacro> macros =
        MatrixTransformAnalysis.Macros != null
          ? MatrixTransformAnalysis.Macros.DistinctBy(macro => macro.Name)
          : null;
      if (macros == null || macros.Count() == MatrixTransformAnalysis.Macros.Count())
        return;
      throw new InvalidMacrosConfigurationException("All macros names should be unique.");
    }

    #endregion

    #region Transforms

    private void ProcessContainers()
    {
      var transforms = MatrixTransformAnalysis.Transforms;
      if (transforms?.Transform == null)
        return;

      // Transforms run in configuration order, and the loop index is passed on as the transform
      // index used by the factories and by chart numbering.
      for (int i = 0; i < MatrixTransformAnalysis.Transforms.Transform.Length; i++)
      {
        Xml.Transform transform = MatrixTransformAnalysis.Transforms.Transform[i];
        ProcessInputs(transform, i);
      }
    }

    private void ProcessInputs(Xml.Transform transform, int transformIndex)
    {
      // Each transform finishes every active container before the next transform starts.
      foreach (int containerIndex in ContainerIndices)
      {
        // Each container is checked for inclusion. An excluded container is not executed;
        // CopyMatrix is called on the inclusion evaluator instead.
        ITransformInclusion inclusionEvaluator = TransformInclusionFactory.Create(transform, containerIndex, transformIndex);
        if (inclusionEvaluator.IsIncluded())
        {
          // The evaluator is disposed after each container, even if Execute throws.
          using (ITransform transformEvaluator = TransformFactory.Create(transform, containerIndex, transformIndex))
          {
            ProcessInput(transformEvaluator, transform);
          }
        }
        else
        {
          inclusionEvaluator.CopyMatrix();
        }
      }

      // A null generator means this transform adds no combined report content or charts.
      ITransformReportGenerator transformReportGenerator = TransformReportGeneratorFactory.Create(transformIndex);
      if (transformReportGenerator == null)
        return;

      // Containers.Count is passed as the container index when naming the combined report for the
      // transform.
      string name = GetName(transform, Containers.Count);
      TransformReportContent transformReportContent = transformReportGenerator.Generate(name);
      AddReportContents(transformReportContent.ReportContent);
      // Charts from the combined report are numbered by their position in the returned list, which
      // AddAnalysisControls passes as the container index.
      AddAnalysisControls(transformReportContent.AnalysisCharts?.ToArray(), transformIndex);
    }

    private void ProcessInput(ITransform transformEvaluator, Xml.Transform transform)
    {
      TransformOutput transformOutput = transformEvaluator.Execute();
      // The evaluator's own ZContainerIndex and ZTransformIndex name the output and place its
      // chart.
      string name = GetName(transform, transformEvaluator.ZContainerIndex);
      Xml.AnalysisControl analysisControl = transformEvaluator.CreateAnalysisControl(name);
      AddReportContents(transformOutput.ReportContent);
      AddAnalysisControl(analysisControl, transformEvaluator.ZTransformIndex, transformEvaluator.ZContainerIndex);
    }

    private void AddReportContents(IEnumerable<IReportContent> reportContent)
    {
      AnalysisSessionData.ReportContent.AddRange(reportContent);
    }

    private void AddAnalysisControls(IReadOnlyList<Xml.AnalysisControl> analysisCharts, int transformIndex)
    {
      if (analysisCharts == null)
        return;

      for (int i = 0; i < analysisCharts.Count; i++)
      {
        Xml.AnalysisControl analysisChart = analysisCharts[i];
        AddAnalysisControl(analysisChart, transformIndex, i);
      }
    }

    /// <summary>
    /// Indices arrive zero-based and are stored one-based. For example, transform 0 and container 2
    /// are recorded as (1, 3). A null chart is skipped.
    /// </summary>
    private void AddAnalysisControl(Xml.AnalysisControl analysisChart, int transformIndex, int containerIndex)
    {
      if (analysisChart == null)
        return;
      AnalysisOutputs.AddAnalysisControlChart(analysisChart, transformIndex + 1, containerIndex + 1);
    }

    /// <summary>
    /// If the transform's class name occurs exactly once in the configuration, the display name
    /// alone is returned. Otherwise the matrix names are appended, such as "DisplayName (A, B -&gt;
    /// C)", using all input matrices and only the first output matrix, each named for the given
    /// container index.
    /// </summary>
    private string GetName(Xml.Transform transform, int containerIndex)
    {
      string inputMatricesNames = String.Join(", ", transform.Matrices.Input.Select(m => MatricesInfo[m.Id].GetName(containerIndex)));
      string outputMatrixName = MatricesInfo[transform.Matrices.Output.First().Id].GetName(containerIndex);
      return MatrixTransformAnalysis.Transforms.Transform.Where(t => t.ClassName == transform.ClassName).ToList().Count != 1
        ? TransformsInformation.DictionaryInfo[transform.ClassName].DisplayName + " (" + inputMatricesNames + " -> " + outputMatrixName + ")"
        : TransformsInformation.DictionaryInfo[transform.ClassName].DisplayName;
    }

    #endregion Transforms

    #region CSV report

    private string GenerateCsvReport()
    {
      // The calculated containers are formatted with the calculated measurements to produce the
      // CSV text.
      return ProcessorData.GetCalculatedContainers().Format(ProcessorData.GetCalculatedMeasurements());
    }

    #endregion

    #region Evaluation results

    private EvaluationResults GenerateEvaluationResults()
    {
      // Built from the processor data and the analysis outputs after all transforms, so the chart
      // controls added during processing are available here.
      return EvaluationResultsHelper.GetEvaluationResults(ProcessorData, AnalysisOutputs);
    }

    #endregion

    #region Report

    private AnalysisReport GenerateAnalysisReport()
    {
      // A new generator is created for each call and reads Context.ProcessorData directly.
      AnalysisReportGenerator reportGenerator =
        new AnalysisReportGenerator(Context.ProcessorData, ReportGeneratorFactory, ReportConverter);
      return reportGenerator.GenerateReport();
    }

    #endregion
  }
}
