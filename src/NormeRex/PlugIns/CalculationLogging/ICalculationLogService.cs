/*
 * Service contract whose Start method returns a calculation logger, with three events that each
 * pass a logger to subscribers.
 */
using System;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.CalculationLogging
{
    public interface ICalculationLogService
    {
        ICalculationLogger Start();

        event Action<ICalculationLogger> Started;
        event Action<ICalculationLogger> Updated;
        event Action<ICalculationLogger> Completed;
    }
}
