/*
 * Routes analysis messages to delegates supplied by the caller: calculation text, error text and
 * SAAM notifications each go to their own sink, set through a matching setter. Level filters the
 * two text logs, while SAAM notifications are passed on unfiltered. A sink that was never set
 * makes its writes do nothing, so the setters may be called in any order, or not at all.
 */
using System;
using NormeRex.PlugIns;

namespace NormeRex.MatrixTransform.Analysis.Logger
{
    public class AnalysisLogger : IAnalysisLogger
    {
        private Action<string> _errorLogger;
        private Action<string> _calculationLogger;
        private Action<PluginSaamMessageInfo> _saamMessageHandler;

        /// <summary>
        /// Starting at Summary means messages ranked above Summary are dropped until Level is
        /// raised.
        /// </summary>
        public AnalysisLogger()
        {
            Level = AnalysisLoggerLevel.Summary;
        }

        public void SetCalculationLogger(Action<string> calculationLogAction)
        {
            _calculationLogger = calculationLogAction;
            
        }

        public void SetErrorLogger(Action<string> errorLogAction)
        {
            _errorLogger = errorLogAction;
        }

        public void SetSaamHandler(Action<PluginSaamMessageInfo> saamMessageHandler)
        {
            _saamMessageHandler = saamMessageHandler;
        }

        public void WriteCalculationLog(string message, AnalysisLoggerLevel messageLevel)
        {
            // Compares the enum values, so a higher Level admits more messages; a message whose
            // level equals Level is written.
            if (Level >= messageLevel)
            {
                _calculationLogger?.Invoke(message);
            }
        }

        public void WriteErrorLog(string message, AnalysisLoggerLevel messageLevel)
        {
            if (Level >= messageLevel)
            {
                _errorLogger?.Invoke(message);
            }
        }

        public void WriteCalculationAndErrorLog(string message, AnalysisLoggerLevel messageLevel)
        {
            // Both calls run the same level test, so the message reaches both sinks or neither.
            WriteCalculationLog(message, messageLevel);
            WriteErrorLog(message, messageLevel);
        }

        /// <summary>
        /// With no handler set, the null-conditional call skips its arguments, so no
        /// PluginSaamMessageInfo is built.
        /// </summary>
        public void ShowSaam(PluginSaamMessageInfo.NotificationMessage notification, string message, SaamMessageType type) => _saamMessageHandler?.Invoke(new PluginSaamMessageInfo(notification, message, type));

        public void ShowSaam(PluginSaamMessageInfo.NotificationMessage notification, string message, SaamMessageType type, bool canStopShowing, bool raiseLogView) => _saamMessageHandler?.Invoke(new PluginSaamMessageInfo(notification, message, type, canStopShowing, raiseLogView));

        public AnalysisLoggerLevel Level { get; set; }
    }
}
