/*
 * Extends the calculation logs tab with a LogBufferController built from the same container and
 * this tab. It then disposes that controller after the base tab.
 */
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace LogsPanelInternal
{
  internal class CalculationXmlLogsTab : CalculationLogsTab
  {
    private readonly LogBufferController _realTimeXmlLogsHandler;

    public CalculationXmlLogsTab(IDependencyContainer container) : base(container)
    {
      _realTimeXmlLogsHandler = new LogBufferController(container, this);
    }

    private LogBufferController RealTimeXmlLogsHandler => _realTimeXmlLogsHandler;

    #region Overrides

    public override void Dispose()
    {
      // Base disposal runs first and the controller is released after it.
      base.Dispose();

      RealTimeXmlLogsHandler.Dispose();
    }

    #endregion
  }
}
