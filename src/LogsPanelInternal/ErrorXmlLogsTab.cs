/*
 * Error-log counterpart of CalculationXmlLogsTab: it owns a LogBufferController created with this
 * tab and disposes it after the base tab.
 */
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace LogsPanelInternal
{
  internal class ErrorXmlLogsTab : ErrorLogsTab
  {
    private readonly LogBufferController _realTimeXmlLogsHandler;

    public ErrorXmlLogsTab(IDependencyContainer container) : base(container)
    {
      _realTimeXmlLogsHandler = new LogBufferController(container, this);
    }

    private LogBufferController RealTimeXmlLogsHandler => _realTimeXmlLogsHandler;

    #region Overrides

    public override void Dispose()
    {
      base.Dispose();

      // Uses the field directly instead of the property; both refer to the same controller.
      _realTimeXmlLogsHandler.Dispose();
    }

    #endregion
  }
}
