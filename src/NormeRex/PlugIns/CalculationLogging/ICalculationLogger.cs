using System;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.CalculationLogging
{
    public interface ICalculationLogger: ICalculationLoggerBase
    {
        void AddMeta(string name, string value);
        CalculationLogs Export();
    }

    /// <summary>
    /// Loggers are disposable, so callers should dispose them when a calculation ends.
    /// </summary>
    public interface ICalculationLoggerBase: IDisposable
    {
        /// <summary>
        /// Returns a logger so writes can be chained. Without a level the text is a detail.
        /// </summary>
        ICalculationLoggerBase Write(string text, CalculationLogLevel level = CalculationLogLevel.Detailed);
    }
}
