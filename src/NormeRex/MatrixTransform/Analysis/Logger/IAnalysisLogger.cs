using System;
using NormeRex.PlugIns;

namespace NormeRex.MatrixTransform.Analysis.Logger
{
    /// <summary>
    /// Enum for Analysis Logger
    /// </summary>
    public enum AnalysisLoggerLevel
    {
        /// <summary>
        /// Ordered from least to most verbose; ordinal comparisons against Level depend on this
        /// order.
        /// </summary>
        None,
        Summary,
        Detailed
    }

    /// <summary>
    /// Interface for AnalysisLogger
    /// </summary>
    public interface IAnalysisLogger
    {
        /// <summary>
        /// Write calculation log
        /// </summary>
        /// <param name="message">the message</param>
        /// <param name="messageLevel">the log level</param>
        void WriteCalculationLog(string message, AnalysisLoggerLevel messageLevel);

        /// <summary>
        /// Write error log
        /// </summary>
        /// <param name="message">the message</param>
        /// <param name="messageLevel">the log level</param>
        void WriteErrorLog(string message, AnalysisLoggerLevel messageLevel);

        /// <summary>
        /// Write calculation and error
        /// </summary>
        /// <param name="message">the message</param>
        /// <param name="messageLevel">the log level</param>
        void WriteCalculationAndErrorLog(string message, AnalysisLoggerLevel messageLevel);

        /// <summary>
        /// Show saam message
        /// </summary>
        /// <param name="notification">notification message</param>
        /// <param name="message">saam message</param>
        /// <param name="type">saam message type</param>
        void ShowSaam(PluginSaamMessageInfo.NotificationMessage notification, string message, SaamMessageType type);

        /// <summary>
        /// Show saam
        /// </summary>
        /// <param name="notification">notification message</param>
        /// <param name="message">saam message</param>
        /// <param name="type">saam message type</param>
        /// <param name="canStopShowing">whether it can stop showing</param>
        /// <param name="raiseLogView">whether it need raise log view</param>
        void ShowSaam(PluginSaamMessageInfo.NotificationMessage notification, string message, SaamMessageType type, bool canStopShowing, bool raiseLogView);

        /// <summary>
        /// Gets or sets AnalysisLoggerLevel
        /// </summary>
        AnalysisLoggerLevel Level { get; set; }

        /// <summary>
        /// Set error logger
        /// </summary>
        /// <param name="errorLogAction">action</param>
        void SetErrorLogger(Action<string> errorLogAction);

        /// <summary>
        /// Set calculation logger
        /// </summary>
        /// <param name="calculationLogAction">action</param>
        void SetCalculationLogger(Action<string> calculationLogAction);

        /// <summary>
        /// Set saam handler
        /// </summary>
        /// <param name="saamMessageHandler">saam handler</param>
        void SetSaamHandler(Action<PluginSaamMessageInfo> saamMessageHandler);
    }
}
