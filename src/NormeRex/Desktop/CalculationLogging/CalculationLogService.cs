/*
 * Hands out calculation loggers and relays their lifecycle to subscribers through three events.
 * Start creates a CalculationLogger bound to this service and raises Started. That logger later
 * calls RaiseUpdated after each change in its tree and RaiseCompleted when it is disposed.
 * Handlers run synchronously on the thread that wrote to or disposed the logger.
 */
using System;

using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Desktop.CalculationLogging
{
  public class CalculationLogService : MarshalByRefObject, ICalculationLogService
  {
    /// <summary>
    /// Backing delegates for the three events; each is null while it has no subscribers, which the
    /// Raise methods check.
    /// </summary>
    private Action<ICalculationLogger> started;

    private Action<ICalculationLogger> updated;

    private Action<ICalculationLogger> completed;

    public event Action<ICalculationLogger> Started
    {
      // Subscribes without a lock. The combined delegate is stored only if the field still holds
      // the value it was built from; otherwise CompareExchange returns the newer value and the
      // loop rebuilds from it, so concurrent subscriptions are not lost.
      add
      {
        Action<ICalculationLogger> action = started;
        Action<ICalculationLogger> actionPrior;
        do
        {
          actionPrior = action;
          Action<ICalculationLogger> actionNew
            = (Action<ICalculationLogger>)Delegate.Combine(actionPrior, value);
          action
            = System.Threading.Interlocked.CompareExchange(
                ref started, actionNew, actionPrior);
        }
        while ((object)action != actionPrior);
      }
      // Mirrors add, using Delegate.Remove inside the same retry loop.
      remove
      {
        Action<ICalculationLogger> action = started;
        Action<ICalculationLogger> actionPrior;
        do
        {
          actionPrior = action;
          Action<ICalculationLogger> actionNew
            = (Action<ICalculationLogger>)Delegate.Remove(actionPrior, value);
          action
            = System.Threading.Interlocked.CompareExchange(
                ref started, actionNew, actionPrior);
        }
        while ((object)action != actionPrior);
      }
    }

    public event Action<ICalculationLogger> Updated
    {
      // Same compare-and-swap pattern as Started, applied to the updated field.
      add
      {
        Action<ICalculationLogger> action = updated;
        Action<ICalculationLogger> actionPrior;
        do
        {
          actionPrior = action;
          Action<ICalculationLogger> actionNew
            = (Action<ICalculationLogger>)Delegate.Combine(actionPrior, value);
          action
            = System.Threading.Interlocked.CompareExchange(
                ref updated, actionNew, actionPrior);
        }
        while ((object)action != actionPrior);
      }
      remove
      {
        Action<ICalculationLogger> action = updated;
        Action<ICalculationLogger> actionPrior;
        do
        {
          actionPrior = action;
          Action<ICalculationLogger> actionNew
            = (Action<ICalculationLogger>)Delegate.Remove(actionPrior, value);
          action
            = System.Threading.Interlocked.CompareExchange(
                ref updated, actionNew, actionPrior);
        }
        while ((object)action != actionPrior);
      }
    }

    public event Action<ICalculationLogger> Completed
    {
      // Same compare-and-swap pattern, applied to the completed field.
      add
      {
        Action<ICalculationLogger> action = completed;
        Action<ICalculationLogger> actionPrior;
        do
        {
          actionPrior = action;
          Action<ICalculationLogger> actionNew
            = (Action<ICalculationLogger>)Delegate.Combine(actionPrior, value);
          action
            = System.Threading.Interlocked.CompareExchange(
                ref completed, actionNew, actionPrior);
        }
        while ((object)action != actionPrior);
      }
      remove
      {
        Action<ICalculationLogger> action = completed;
        Action<ICalculationLogger> actionPrior;
        do
        {
          actionPrior = action;
          Action<ICalculationLogger> actionNew
            = (Action<ICalculationLogger>)Delegate.Remove(actionPrior, value);
          action
            = System.Threading.Interlocked.CompareExchange(
                ref completed, actionNew, actionPrior);
        }
        while ((object)action != actionPrior);
      }
    }

    public ICalculationLogger Start()
    {
      CalculationLoggingHost.CalculationLogger logger
        = new CalculationLoggingHost.CalculationLogger(this);
      // Started fires before the caller receives the logger, so handlers see it with no entries
      // yet.
      RaiseStarted(logger);
      return logger;
    }

    /// <summary>
    /// The null-conditional invoke reads the field once, so an unsubscribe racing with this call
    /// cannot cause a null dereference.
    /// </summary>
    private void RaiseStarted(
      ICalculationLogger logger)
      => started?.Invoke(logger);

    /// <summary>
    /// Called by CalculationLogger after each change in its entry tree.
    /// </summary>
    internal void RaiseUpdated(
      ICalculationLogger logger)
      => updated?.Invoke(logger);

    /// <summary>
    /// Called by CalculationLogger on dispose, before its entries are disposed.
    /// </summary>
    internal void RaiseCompleted(
      ICalculationLogger logger)
      => completed?.Invoke(logger);
  }
}
