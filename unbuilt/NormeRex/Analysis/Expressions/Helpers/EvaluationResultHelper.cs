/*
 * Rebuilds an expression Evaluator from stored evaluation results. The assay definition is
 * deserialized from the results' Assay text, and a layout and supported measurements are derived
 * from it. The containers text is then parsed, flagged info is applied, and the target values for
 * one container become evaluator variables. UpdateEvaluatorVariables skips the parsing and reuses
 * an existing evaluator's containers and layout with another container's values. Both paths end in
 * CreateEvaluator, which fixes the container and matrix numbers in the evaluation context.
 */
namespace NormeRex.Analysis.Expressions.Helpers
{
  #region Using Directives

  using Data;
  using Data.Helpers;
  using Data.MatrixTransform;
  using Data.Xml;
  using System.Collections.Generic;
  using System.Linq;

  #endregion

  public static class EvaluationResultHelper
  {
    #region Public Methods

    /// <summary>
    /// Returns a new evaluator rather than changing the one passed; only its Pmc and Layout are
    /// handed on, together with the values stored for the requested container.
    /// </summary>
    public static Evaluator UpdateEvaluatorVariables(
      this EvaluationResults evaluationResults, Evaluator evaluator, int uContainerIndex = 1, int uMatrixIndex = 1)
    {
      var tovsDictionary = evaluationResults.GetTOVsForContainer(uContainerIndex);

      return CreateEvaluator(evaluator.Pmc, evaluator.Layout, tovsDictionary, uContainerIndex, uMatrixIndex);
    }

    public static Evaluator GetEvaluator(
      this EvaluationResults evaluationResults, AssayRunDetails runDetails, int uContainerIndex = 1, int uMatrixIndex = 1)
    {
      var runDetails2 = evaluationResults.GetAssay();
      // The matrix transform configuration is null when the assay has no matrix transform plug-in,
      // and that null is passed on as is.
      var supportedMeasurements = new SupportedMeasurements(runDetails2, GetMTAConfiguration(runDetails2));
      var layout = Data.Layout.LayoutDetailsFactory.FromAssayData(runDetails2, runDetails);

      var tovsDictionary = evaluationResults.GetTOVsForContainer(uContainerIndex);

      var evalContainer = evaluationResults.GetContainers(supportedMeasurements, layout);

      return
        CreateEvaluator(
          evaluationResults.ApplyFlaggedInfo(evalContainer), layout, tovsDictionary, uContainerIndex, uMatrixIndex);
    }

    public static List<assayMatrix> GetAllMatrices(assay assay)
    {
      // With a matrix transform plug-in, the configuration's matrices are returned, with its raw
      // matrices passed in; otherwise the assay's plain measurements are returned.
      var mtaConfiguration = GetMTAConfiguration(assay);
      return mtaConfiguration != null
        ? mtaConfiguration.GetAllMatrices(TransformRelevance.GetRawMatrices(mtaConfiguration))
        : assay.Measurements.ToList();
    }

    public static MatrixTransformAnalysis GetMTAConfiguration(assay assay)
    {
      // Only the MatrixTransformAnalysis plug-in type carries this configuration, so only its XML
      // element is deserialized; any other type yields null, which callers use to choose the
      // non-transform path.
      return assay.PlugIn.Type == assayPlugInType.MatrixTransformAnalysis
        ? Data.Persistence.NormeRexObjectSerializer.DeserializeString<MatrixTransformAnalysis>(
          assay.PlugIn.Any.OuterXml, true)
        : null;
    }

    public static assay GetAssay(this EvaluationResults evalResults)
    {
      return Data.Persistence.NormeRexObjectSerializer.DeserializeString<assay>(evalResults.Assay);
    }

    #endregion

    #region Private Methods

    private static Evaluator CreateEvaluator(
      Data.Pmc.Containers<double> pmc,
      Data.Layout.LayoutDetails.Layout layout,
      Dictionary<string, double> tovsDictionary,
      int uContainerIndex = 1,
      int uMatrixIndex = 1)
    {
      var newEvaluator =
        new Evaluator(pmc, layout, tovsDictionary.Keys.ToList())
        {
          EvaluationContext = new Evaluator.Context { ContainerNum = uContainerIndex, MatrixNum = uMatrixIndex }
        };

      // The constructor registers every key as a variable name first, so each value set here names
      // a variable already known to the evaluator.
      foreach (var kvp in tovsDictionary)
      {
        newEvaluator.SetVariableValue(kvp.Key, kvp.Value);
      }

      return newEvaluator;
    }

    private static Data.Pmc.Containers<double> GetContainers(
      this EvaluationResults evaluationResults,
      SupportedMeasurements supportedMeasurements,
      Data.Layout.LayoutDetails.Layout layout)
    {
      // Splitting only on '\n' leaves any '\r' at the end of each line for the parser to handle.
      var containerLines = evaluationResults.Containers.Split('\n');
      return Data.Persistence.PmcExtensions.Parse(
        containerLines,
        supportedMeasurements,
        (Data.Layout.LayoutDetails.BaseLayout)layout,
        (List<Data.Pmc.DataPointReference>)null,
        false,
        false);
    }

    #endregion
  }
}
