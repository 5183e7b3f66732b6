/*
 * Describes the logger that analysis code writes to: calculation and error messages, Saam
 * notifications and a level setting. Output goes to delegates handed in through the three Set
 * methods, so the interface fixes no destination.
 */
using NormeRex.PlugIns;
using System;

namespace NormeRex.Data.Interfaces {
    public interface IAnalysisLogger {
        void WriteCalculationLog(string message, AnalysisLoggerLevel messageLevel);
        void WriteErrorLog(string message);
        void WriteCalculationAndErrorLog(string message);
        void ShowSaam(
            PluginSaamMessageInfo.NotificationMessage notification, string message,
            NormeRex.PlugIns.SaamMessageType type
            );
        
        /// <summary>
        /// This overload adds whether the user may stop seeing the message and whether the log view
        /// is raised.
        /// </summary>
        void ShowSaam(
            PluginSaamMessageInfo.NotificationMessage notification, string message,
            NormeRex.PlugIns.SaamMessageType type,
            bool canStopShowing, bool raiseLogView
            );
        AnalysisLoggerLevel Level { get; set; }
        void SetErrorLogger(Action<string> errorLogAction);
        void SetCalculationLogger(Action<string> calculationLogAction);
        void SetSaamHandler(Action<PluginSaamMessageInfo> saamMessageHandler);
    }
}
