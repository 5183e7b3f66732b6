/*
 * Checks a script run's outcome and reports runs that executed but failed or produced globals of
 * the wrong type. TryGetGlobals casts the result's globals and calls ReportFailure on failure.
 * ReportFailure builds a message from a prefix naming the event and destination type, the error
 * kind and a detail. ShowError then writes that message to the optional calculation logger and
 * shows it through the Saam service.
 */
using NormeRex.Data.Roslyn;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Saam;
using NormeRex.Scripting;
using System;

namespace BuildInfo
{
    internal class ScriptErrorNotifier
    {
        private readonly IAnalysisSaamService saamService;

        private readonly ICalculationLoggerBase logger;

        private readonly EventDestinationType destinationType;

        private readonly NotificationKind notificationKind;

        /// <summary>
        /// Never reassigned, so ScriptType and every message prefix always use CalculationStarted.
        /// </summary>
        private readonly EventType scriptType = EventType.CalculationStarted;

        private string MessageFormat
        {
            get
            {
                // The doubled braces survive this first formatting as a {0} placeholder, giving
                // e.g. "CalculationStarted ({0}): Unable to execute script.", which
                // GetMessagePrefix fills later.
                return string.Format("{0} ({{0}}): Unable to execute script.", ScriptType);
            }
        }

        public EventType ScriptType
        {
            get
            {
                return scriptType;
            }
        }

        private IAnalysisSaamService SaamService
        {
            get
            {
                return saamService;
            }
        }

        private ICalculationLoggerBase Logger
        {
            get
            {
                return logger;
            }
        }

        private EventDestinationType Type
        {
            get
            {
                return destinationType;
            }
        }

        private NotificationKind Notification
        {
            get
            {
                return notificationKind;
            }
        }

        public ScriptErrorNotifier(IAnalysisSaamService saamService, ICalculationLoggerBase logger, EventDestinationType destinationType, NotificationKind notificationKind)
        {
            this.saamService = saamService;
            this.logger = logger;
            this.destinationType = destinationType;
            this.notificationKind = notificationKind;
        }

        public bool TryGetGlobals<TGlobals>(ScriptExecutionResult result, out TGlobals globals) where TGlobals : class
        {
            // The cast runs before any check, so globals is set, possibly to null, even when false
            // is returned.
            globals = result.Globals as TGlobals;
            // A run that never executed returns false without reporting anything.
            if (!result.Executed)
            {
                return false;
            }

            if (result.Success && globals != null)
            {
                return true;
            }

            // Reached when an executed run failed, or succeeded but its globals were null or not
            // TGlobals.
            ReportFailure(result);
            return false;
        }

        private string GetMessagePrefix()
        {
            // Fills the remaining placeholder with the destination type's description.
            return string.Format(MessageFormat, NormeRex.EnumHelper.GetDescription(Type));
        }

        private void ReportFailure(ScriptExecutionResult result)
        {
            string prefix = GetMessagePrefix();
            string errorKind = result.HasCompilationErrors ? "Compilation failed:" : "Runtime error:";
            // A run may reach here without an exception when its globals are not of the expected type.
            string detail = result.Exception != null ? result.Exception.Message : "Script globals are not of the expected type.";
            ShowError(TextArrayConcatenator.ConcatenateAll(new string[5] { prefix, " ", errorKind, " ", detail }));
        }

        private void ShowError(string message)
        {
            ICalculationLoggerBase currentLogger = Logger;
            // The logger is optional; the Saam message below is shown whether or not it is
            // present.
            if (currentLogger != null)
            {
                currentLogger.Write(message, CalculationLogLevel.Error);
            }

            SaamService.ShowSaam(new NormeRex.PlugIns.Saam.PluginSaamMessageInfo(Notification, message, NormeRex.PlugIns.Saam.SaamMessageType.Error, false, false, ""));
        }
    }
}
