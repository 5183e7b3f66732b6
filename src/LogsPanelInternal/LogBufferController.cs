/*
 * Throttles live log refreshes for one tab. Each Updated event from the calculation log service
 * records the first logger seen and starts a 500 ms timer, so a burst of updates leads to one
 * export when the timer fires. The tick stops the timer and exports the logger into the tab. On
 * Completed, the controller detaches its timer and service handlers and then does a final export
 * with the completed logger.
 */
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Packages;
using System;
using System.Timers;

namespace LogsPanelInternal
{
  internal class LogBufferController : IDisposable
  {
    /// <summary>
    /// Because the lock is static, every controller instance shares it, so ticks and Updated events
    /// are serialized across all tabs.
    /// </summary>
    private static readonly object locker = new object();
    private readonly ICalculationLogService calculationLogService;
    private ICalculationLogger logger;
    /// <summary>
    /// System.Timers.Timer repeats by default, which is why the Elapsed handler stops it on each
    /// tick; the next Updated event starts it again.
    /// </summary>
    private readonly Timer bufferTimer = new Timer(500);
    private readonly CalculationLogsTabBase logsTab;

    public LogBufferController(IDependencyContainer container, CalculationLogsTabBase _logsTab)
    {
      calculationLogService = container.Resolve<ICalculationLogService>();
      logsTab = _logsTab;

      bufferTimer.Elapsed += BufferTimer_Elapsed;
      calculationLogService.Updated += CalculationLogService_Updated;
      calculationLogService.Completed += CalculationLogService_Completed;
    }

    private ICalculationLogService CalculationLogService => calculationLogService;

    private ICalculationLogger Logger { get => logger; set => logger = value; }

    private Timer BufferTimer => bufferTimer;

    private CalculationLogsTabBase LogsTab => logsTab;

    private void BufferTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
      lock (locker)
      {
        BufferTimer.Stop();
        Update();
      }
    }

    private void CalculationLogService_Updated(ICalculationLogger logger)
    {
      lock (locker)
      {
        // Only the first logger is kept; loggers passed by later Updated events are ignored until
        // Completed replaces the stored one.
        if (Logger == null)
        {
          Logger = logger;
        }

        BufferTimer.Start();
      }
    }

    private void Update()
    {
      // Covers a tick that fires before any logger has been recorded.
      if (Logger == null)
      {
        return;
      }

      var calculationLog = Logger.Export();
      LogsTab.LoadXmlLogs(new XmlLogs(calculationLog));
    }

    private void CalculationLogService_Completed(ICalculationLogger logger)
    {
      // The timer and all handlers are detached before the final export, so the controller stops
      // reacting to ticks and service events after completion.
      DisposeCore();
      Logger = logger;
      Update();
    }

    public void Dispose()
    {
      DisposeCore();
    }

    private void DisposeCore()
    {
      BufferTimer.Stop();
      BufferTimer.Elapsed -= BufferTimer_Elapsed;

      CalculationLogService.Updated -= CalculationLogService_Updated;
      CalculationLogService.Completed -= CalculationLogService_Completed;
    }
  }
}
