/*
 * Serializable holder for the container number a report script targets, settable after
 * construction.
 */
using System;

namespace NormeRex.PlugIns.Scripts
{
  [Serializable]
  public class ReportWrapper : IReportWrapper
  {
    public ReportWrapper(int uContainerIndex)
    {
      ContainerNum = uContainerIndex;
    }
    public int ContainerNum { get; set; }
  }
}
