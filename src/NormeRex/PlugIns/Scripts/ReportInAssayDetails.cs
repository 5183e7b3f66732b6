/*
 * Assay details for report scripts. Transforms, sample values and matrix names are read through
 * the base class with MTA access enabled, while the protocol file path and every MTA update throw
 * PropertyNotAvailableException.
 */
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.Scripts
{
  public class ReportInAssayDetails : AssayDetailsBase
  {
    public ReportInAssayDetails(IProcessorData processorData, IEvaluatorFacade evaluatorFacade)
      : base(processorData, evaluatorFacade)
    { }

    /// <summary>
    /// Returning true lets the base MatrixTransformAnalysis and EvaluatorFacade getters return
    /// their values instead of throwing NotSupportedException.
    /// </summary>
    protected override bool IsPluginMta => true;
    public override string AssayProtocolFilePath => throw new PropertyNotAvailableException("Property AssayProtocolFilePath available only for event scripts.");

    public override void UpdateMTAConfig(MatrixTransformAnalysis mta)
    {
      throw new PropertyNotAvailableException("Matrix Transform Analysis config cannot be updated from the report script element.");
    }

    public override void SetTransform(int uTransformIndex, Transform transform)
    {
      throw new PropertyNotAvailableException("Matrix Transform Analysis config cannot be updated from the report script element.");
    }
  }
}
