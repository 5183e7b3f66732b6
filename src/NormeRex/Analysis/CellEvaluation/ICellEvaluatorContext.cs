/*
 * Exposes the shared state cell evaluators read: generator context, calculation logger, data
 * display settings and an evaluator lookup.
 */
namespace NormeRex.Analysis.CellEvaluation
{
  using NormeRex.Data.Pmc;
  using NormeRex.Data.Xml;
  using NormeRex.PlugIns;
  using NormeRex.PlugIns.CalculationLogging;

  public interface ICellEvaluatorContext
  {
    IGeneratorContext GeneratorContext { get; }
    ICalculationLoggerBase Logger { get; }
    XYDataDisplayType XYDataDisplayType { get; }
    ScanDataDisplayType ScanDataDisplayType { get; }
    /// <summary>
    /// Lookup takes both a matrix and a z-container index.
    /// </summary>
    ICellEvaluator GetCellEvaluator(IMatrixFacade matrixInfo, int zContainerIndex);
  }
}
