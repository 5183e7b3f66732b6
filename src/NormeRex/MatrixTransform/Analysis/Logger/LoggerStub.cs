/*
 * Implements IAnalysisLogger without producing output: each write, setter and ShowSaam returns at
 * once and discards its arguments. It can be used wherever a logger is required but nothing should
 * be recorded. Level is its only state.
 */
using System;
using NormeRex.PlugIns;

namespace NormeRex.MatrixTransform.Analysis.Logger
{
    public class LoggerStub : IAnalysisLogger
    {
        #region Implementation of IAnalysisLogger

        public void WriteCalculationLog(string message, AnalysisLoggerLevel messageLevel)
        {
            
        }

        public void WriteErrorLog(string message, AnalysisLoggerLevel messageLevel)
        {
            
        }

        public void WriteCalculationAndErrorLog(string message, AnalysisLoggerLevel messageLevel)
        {
            
        }

        /// <summary>
        /// Level starts at the enum's default value, not Summary as in AnalysisLogger. Setting it
        /// changes nothing, since no method reads it.
        /// </summary>
        public AnalysisLoggerLevel Level { get; set; }

        /// <summary>
        /// Delegates passed to the setters are not kept, so later writes still reach no sink.
        /// </summary>
        public void SetErrorLogger(Action<string> errorLogAction)
        {
            
        }

        public void SetCalculationLogger(Action<string> calculationLogAction) { 
           
        }

        public void SetSaamHandler(Action<PluginSaamMessageInfo> saamMessageHandler)
        {
            
        }

        public void ShowSaam(PluginSaamMessageInfo.NotificationMessage notification, string message, SaamMessageType type)
        {
          
        }

        public void ShowSaam(PluginSaamMessageInfo.NotificationMessage notification, string message, SaamMessageType type, bool canStopShowing, bool raiseLogView)
        {
        
        }

        #endregion
    }
}
