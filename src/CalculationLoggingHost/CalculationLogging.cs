/*
 * Builds a tree of log entries for one calculation and reports every change in it to a
 * CalculationLogService. CalculationLogger is the root. Write on it or on any LogEntry appends a
 * child and wires that child's Changed event to the parent, so a write at any depth bubbles up to
 * the root and becomes one Updated call on the service. Disposing the root raises Completed and
 * then disposes the whole tree. Export converts the tree into CalculationLogs, with each entry
 * converting its own children recursively.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NormeRex.Data.Xml;
using NormeRex.Desktop.CalculationLogging;
using NormeRex.PlugIns.CalculationLogging;

namespace CalculationLoggingHost
{
  internal static class BuildInfo
  {
    public static readonly DateTime
      BuildDate = new DateTime(2024, 6, 27);
  }

  internal class AssemblyInfoAttribute : Attribute
  {
    public AssemblyInfoAttribute(string str)
    { return; }
  }

  internal class CalculationLogger : LogContainer,
    ICalculationLogger
  {
    readonly CalculationLogService calculationLogService;
    /// <summary>
    /// Name/value pairs kept in insertion order; a repeated name is stored as a separate entry.
    /// </summary>
    readonly List<Meta> metaData = new List<Meta>();

    public CalculationLogger(
      CalculationLogService calculationLogService)
    {
      if (calculationLogService == null)
        throw new ArgumentNullException(nameof(calculationLogService));
      this.calculationLogService = calculationLogService;
      // Subscribing to its own Changed turns every write anywhere in the tree into an Updated call
      // on the service that passes this logger.
      Changed
        += OnChanged;
    }

    CalculationLogService CalculationLogService => calculationLogService;
    List<Meta> MetaData => metaData;

    private void OnChanged()
      => CalculationLogService?.RaiseUpdated(this);

    public void AddMeta(string name, string value)
    {
      if (name == null)
        throw new ArgumentNullException(nameof(name));
      if (value == null)
        throw new ArgumentNullException(nameof(value));
      MetaData.Add(new Meta { Name = name, Value = value });
    }

    public CalculationLogs Export()
    {
      List<CalculationLog> logs = new List<CalculationLog>();
      // Only direct children are walked here; each ToXml call descends into its own children.
      for (int i = 0; i < Nodes.Count; i++)
        logs.Add(Nodes[i].ToXml());
      Meta[] metaData = MetaData.ToArray();
      return new CalculationLogs
      {
        MetaData = metaData.Any() ? metaData : Array.Empty<Meta>(),
        Logs = logs.Any() ? logs.ToArray() : Array.Empty<CalculationLog>()
      };
    }

    protected override void DisposeCore()
    {
      // Completed is raised before the children are unsubscribed and disposed, so handlers still
      // see the tree fully attached.
      CalculationLogService?.RaiseCompleted(this);
      base.DisposeCore();
      Changed
        -= OnChanged;
    }
  }

  internal class LogContainer : MarshalByRefObject, IDisposable
  {
    private Action changed;
    readonly List<LogEntry> nodes
      = new List<LogEntry>();

    public event Action Changed
    {
      // Subscribes without a lock. The combined delegate is published only if the field still
      // holds the value it was built from; otherwise CompareExchange returns the newer value and
      // the loop retries with it.
      add
      {
        Action action = changed;
        Action actionPrior;
        do
        {
          actionPrior = action;
          Action actionNew
            = (Action)Delegate.Combine(actionPrior, value);
          action
            = System.Threading.Interlocked.CompareExchange(ref changed, actionNew,
              actionPrior);
        }
        while ((object)action != actionPrior);
      }
      // Same retry loop using Delegate.Remove; removing a handler that was never added leaves the
      // field unchanged.
      remove
      {
        Action action = changed;
        Action actionPrior;
        do
        {
          actionPrior = action;
          Action actionNew
            = (Action)Delegate.Remove(actionPrior, value);
          action =
            System.Threading.Interlocked.CompareExchange(ref changed, actionNew,
              actionPrior);
        }
        while ((object)action != actionPrior);
      }
    }

    private void RaiseChanged()
      => changed?.Invoke();

    protected List<LogEntry> Nodes
      => nodes;

    public ICalculationLoggerBase Write(string text, CalculationLogLevel level)
    {
      // Null and empty text both throw ArgumentNullException.
      if (string.IsNullOrEmpty(text))
        throw new ArgumentNullException(nameof(text));
      LogEntry node
        = new LogEntry(text, level);
      Nodes.Add(node);
      // Forwarding the child's Changed means a later write beneath that child also raises Changed
      // here and further up the tree.
      node.Changed += RaiseChanged;
      RaiseChanged();
      return node;
    }

    protected virtual void DisposeCore()
    {
      // Each child disposes its own subtree; the Nodes list itself is not cleared.
      foreach (LogEntry node in Nodes)
      {
        node.Changed -= RaiseChanged;
        node.Dispose();
      }
    }

    public void Dispose()
      => DisposeCore();
  }

  internal class LogEntry : LogContainer,
    ICalculationLoggerBase
  {
    private readonly string text;
    private readonly CalculationLogLevel level;
    private readonly DateTime timestamp;

    internal LogEntry(
      string text,
      CalculationLogLevel level)
    {
      this.text = text;
      this.level = level;
      // Local time taken when the entry is created, not when it is exported.
      timestamp = DateTime.Now;
    }

    private string Text
      => text;

    private CalculationLogLevel Level
      => level;

    private DateTime Timestamp
      => timestamp;

    public CalculationLog ToXml()
    {
      List<CalculationLog> log = new List<CalculationLog>();
      for (int i = 0; i < Nodes.Count; i++)
        log.Add(Nodes[i].ToXml());
      // An entry without children yields an empty Log array rather than null.
      return new CalculationLog
      {
        Text = Text,
        Level = Level,
        Timestamp = Timestamp,
        Log = log.ToArray()
      };
    }
  }
}
