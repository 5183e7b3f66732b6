/*
 * Script input for report elements. It always reports itself as MTA and routes assay details
 * through a ReportInAssayDetails that refuses configuration changes. Evaluate calls without a
 * container number fall back to the report's container number.
 */
using NormeRex.PlugIns.Scripts.ReportModels;

namespace NormeRex.PlugIns.Scripts
{
  public class ReportIn : ScriptInBase, IReportScriptIn
  {
    private readonly IAssayDetails mAssayDetails;
    private readonly ReportWrapper mReport;
    private readonly IProtocol mProtocol;
    protected override bool IsPluginMta => true;
    protected override int DefaultEvaluatorUContainerIndex => Report.ContainerNum;
    public override IAssayDetails AssayDetails => mAssayDetails;

    public ReportIn(ReportScriptEventModelParameters parameters)
      : base(parameters.ProcessorData, parameters.EvaluatorFacade)
    {
      mAssayDetails = new ReportInAssayDetails(ProcessorData, EvaluatorFacade);
      mReport = new ReportWrapper(parameters.UContainerNum);
      mProtocol = new Protocol(parameters.Protocol.ContentFolder);
    }

    public ReportWrapper Report { get { return mReport; } }

    public IProtocol Protocol { get { return mProtocol; } }
    /// <summary>
    /// Commit is empty because this input holds no pending state to write back.
    /// </summary>
    public override void Commit() { }
  }
}
