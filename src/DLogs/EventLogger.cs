using System;
using System.Diagnostics;
using System.Configuration;
using System.Security;
using System.Text;
using System.Security.AccessControl;              
using System.Web;
using System.IO;
using System.Security.Principal;
using System.Reflection;
using Microsoft.Win32;
using System.Collections.Generic;

namespace DLogs
{
    /// <summary>
    /// A static wrapper for the Windows Event Log 
    /// </summary>
    public static class EventLogger
    {
        /// <summary>
        /// The default content filter for the windows event log
        /// </summary>
        static private LogLevel ms_logLevel = GetLoggerContent();

        /// <summary>
        /// Get the Level of information stored in the log
        /// </summary>
        public static LogLevel LogLevel
        {
            get { return ms_logLevel; }
        }

        /// <summary>
        /// The filter of information to allow to caller to filter additional 
        /// information from the events
        /// </summary>
        public static InformationDetail InformationDetailFilter
        {
            get { return ms_informationDetailFilter; }
        }

        /// <summary>
        /// The default detail filter for the windows event log
        /// </summary>
        static private InformationDetail ms_informationDetailFilter = GetInformationDetailFilter();

        /// <summary>
        /// The name of the current process.
        /// </summary>
        static private string ms_logName = Process.GetCurrentProcess().ProcessName;

        /// <summary>
        /// Get the name of the log to be used for writing.
        /// </summary>
        public static string LogName
        {
            // The process name is also the event source, so processes with the same executable
            // name share one source.
            get { return ms_logName; }
        }

        /// <summary>
        /// Determine the type of Logging to perform.
        /// </summary>
        static private LogLevel GetLoggerContent()
        {
            LogLevel logLevel = DLogs.LogLevel.Error;  // Default 

            // A missing key keeps Error. Any other text that is not an exact, case-sensitive
            // match, including an empty value, throws. This runs from a static field initializer,
            // so the exception surfaces as TypeInitializationException and the class stays
            // unusable for the rest of the process.
            string logLevelText = ConfigurationManager.AppSettings["LogInformation"];
            if (logLevelText != null)
            {
                switch (logLevelText)
                {
                    case "Error":
                        logLevel = DLogs.LogLevel.Error;
                        break;

                    case "Warning":
                        logLevel = DLogs.LogLevel.Warning;
                        break;

                    case "Information":
                        logLevel = DLogs.LogLevel.Information;
                        break;

                    case "FailureAudit":
                        logLevel = DLogs.LogLevel.FailureAudit;
                        break;

                    case "SuccessAudit":
                        logLevel = DLogs.LogLevel.SuccessAudit;
                        break;

                    case "All":
                        logLevel = DLogs.LogLevel.All;
                        break;

                    default:
                        throw new EventLoggerException("Unsupported log level for LogInformation");
                }
            }

            return logLevel;
        }

        static private InformationDetail GetInformationDetailFilter()
        {
            InformationDetail informationDetail = InformationDetail.Production;   // Default 

            // Same rules as LogInformation: a missing key means Production, and any unmatched text
            // throws during type initialization.
            string informationDetailText = ConfigurationManager.AppSettings["InformationFilterLevel"];
            if (informationDetailText != null)
            {
                switch (informationDetailText)
                {
                    case "Production":
                        informationDetail = InformationDetail.Production;
                        break;

                    case "Support":
                        informationDetail = InformationDetail.Support;
                        break;

                    case "Test":
                        informationDetail = InformationDetail.Test;
                        break;

                    case "Debug":
                        informationDetail = InformationDetail.Debug;
                        break;

                    default:
                        throw new EventLoggerException("Unsupported information filter level for InformationFilterLevel");
                }
            }
            return informationDetail;
        }

        /// <summary>
        /// Write a stack trace to the windows event log
        /// </summary>
        public static void WriteStackTrace()
        {
            // Environment.StackTrace also lists the logger's own frames at the top.
            if (FilterTest(EventLogEntryType.Information, InformationDetail.Debug))
            {
                CommonWrite(Environment.StackTrace.ToString(), EventLogEntryType.Information, InformationDetail.Debug);
            }
        }

        /// <summary>
        /// Write debug information to the log
        /// </summary>
        /// <param name="message">Message to be written to the log as debug information</param>
        public static void WriteDebugInformation(String message)
        {
            if (FilterTest(EventLogEntryType.Information, InformationDetail.Debug))
            {
                CommonWrite(message, EventLogEntryType.Information, InformationDetail.Debug);
            }
        }

        /// <summary>
        /// Write the path of execution to the log
        /// </summary>
        public static void WriteExecutionTrace()
        {
            if (FilterTest(EventLogEntryType.Information, InformationDetail.Debug))
            {
                StackTrace st = new StackTrace(true);
                // Frame 1 is the method that called WriteExecutionTrace, and frame 0 is this
                // method. The file name is null and the line is 0 when no symbol information is
                // available.
                StackFrame sf = st.GetFrame(1);

                string message = sf.GetFileName() + " " + sf.GetMethod() + ": " + sf.GetFileLineNumber();
                CommonWrite(message, EventLogEntryType.Information, InformationDetail.Debug);
            }
        }

        /// <summary>
        /// Write a variable name and its value to the log.
        /// </summary>
        /// <param name="variableName">The name of the variable</param>
        /// <param name="variable">The contents of the variable</param>
        public static void WriteVariableTrace(String variableName, Object variable)
        {
            if (FilterTest(EventLogEntryType.Information, InformationDetail.Debug))
            {
                WriteVariableTraceNoTest(variableName, variable);
            }
        }

        /// <summary>
        /// Skips the filter test, so it writes even when Debug detail is filtered out.
        /// </summary>
        public static void WriteVariableTraceNoTest(String variableName, Object variable)
        {
            StringBuilder messagebuilder = new StringBuilder();

            messagebuilder.Append(variableName);

            // Check for a null valued variable and handle it specifically
            if (variable == null)
            {
                messagebuilder.Append(": null");
            }
            else
            {
                messagebuilder.Append(": (" +
                    variable.GetType().ToString() +
                    ") ");

                //  Add array support
                if (variable.GetType() == typeof(System.String))
                {
                    string variableAsString = variable as String;
                    Debug.Assert(variableAsString != null);

                    messagebuilder.Append(HandleString(variableAsString));
                }
                else if (variable.GetType() == typeof(System.String[]))
                {
                    string[] array = variable as string[];
                    Debug.Assert(array != null);

                    // An empty array gives "0 fields." followed by two newlines. The array ["a",
                    // null, ""] gives "3 fields.", a newline, then "a" in quotes, (null), (empty
                    // string) and a final newline.
                    messagebuilder.Append(array.Length.ToString() + " fields.\n");

                    bool separate = false;
                    foreach (String item in array)
                    {
                        if (separate)
                        {
                            messagebuilder.Append(", ");
                        }

                        messagebuilder.Append(HandleString(item));

                        separate = true;
                    }
                    messagebuilder.Append("\n");
                }
                else
                {
                    // Any other type uses ToString. For arrays other than string[] this gives only
                    // the type name.
                    messagebuilder.Append(variable.ToString());
                }
            }
            CommonWrite(messagebuilder.ToString(), EventLogEntryType.Information, InformationDetail.Debug);
        }

        /// <summary>
        /// Handle the ;"" in the debug of pieces of string
        /// </summary>
        /// <param name="input">The input to be processed</param>
        /// <returns>The cleaned up input</returns>
        private static string HandleString(string input)
        {
            // Null and empty get their own markers so they cannot be confused with quoted text in
            // the log.
            if (input == null)
            {
                return "(null)";
            }
            else if (input.Length == 0)
            {
                return "(empty string)";
            }
            else
            {
                return "\"" + input + "\"";
            }
        }

        /// <summary>
        /// Write the message to the log at the id specified.
        /// 
        /// This method is here to support older dlog applications
        /// </summary>
        /// <param name="message">Message to be written into the log.</param>
        /// <param name="eventLogEntryType">The type and category of the item</param>
        /// <param name="informationDetail">The level of information to be entered.</param>
        public static void Write(String message, EventLogEntryType eventLogEntryType, InformationDetail informationDetail)
        {
            // The assert runs only in debug builds. In release an empty message still reaches the
            // filter, and a null one throws in CommonWrite.
            Debug.Assert(!String.IsNullOrEmpty(message));

            if (FilterTest(eventLogEntryType, informationDetail))
            {
                CommonWrite(message, eventLogEntryType, informationDetail);
            }
        }

        /// <summary>
        /// Common routine to write out the information.
        /// </summary>
        /// <param name="message">Message to be written</param>
        /// <param name="eventLogEntryType">Event log entry type</param>
        static private void CommonWrite(String message, EventLogEntryType eventLogEntryType)
        {
            Debug.Assert(!String.IsNullOrEmpty(message));
            // This overload filters by entry type alone. Information entries go through the
            // three-argument form so the detail filter also applies.
            Debug.Assert(eventLogEntryType != EventLogEntryType.Information, "Information events must be written with an information detail level.");

            if (FilterTest(eventLogEntryType))
            {
                DirectWrite(message, eventLogEntryType);
            }
        }

        /// <summary>
        /// Write information messages to the log.
        /// </summary>
        /// <param name="message">The message to be written</param>
        /// <param name="informationDetail">The level of information to include</param>
        public static void WriteInformation(String message, InformationDetail informationDetail)
        {
            Write(message, EventLogEntryType.Information, informationDetail);
        }

        /// <summary>
        /// Write a page request to the log
        /// </summary>
        /// <param name="request">A reference to the page to be requested</param>
        public static void WritePageRequest(HttpRequest request)
        {
            WritePageInformation(request, "Requested");
        }

        /// <summary>
        /// Write information about a page request
        /// </summary>
        /// <param name="request">A reference to the page to be requested</param>
        /// <param name="message">The message text to be written with the page information</param>
        public static void WritePageInformation(HttpRequest request, String message)
        {
            // Page, browser and usage entries are all Production detail. A null request throws
            // once the filter passes.
            if (GetProductionFilter())
            {
                string eventMessage = "WEB: " + request.RawUrl + " from " + GetRemoteHost(request) + ": " + message;
                // Goes straight to the three-argument CommonWrite because the production filter
                // was already checked above.
                LogInformationProduction(eventMessage);
            }
        }

        /// <summary>
        /// Write the information about the browser to the log
        /// </summary>
        /// <param name="request">The HttpRequest to be logged</param>
        public static void WriteBrowserInformation(HttpRequest request)
        {
            if (GetProductionFilter())
            {
                HttpBrowserCapabilities browser = request.Browser;
                // MajorVersion is numeric and is formatted here, while MinorVersionString is
                // already text.
                string eventMessage = "BROWSER: " + browser.Browser + " " + browser.MajorVersion.ToString() + " " + browser.MinorVersionString;
                LogInformationProduction(eventMessage);
            }
        }

        /// <summary>
        /// User Knowledge Gatering API for web accesses
        /// </summary>
        /// <param name="request">The information about the http request</param>
        /// <param name="message">The message to be written</param>
        public static void WriteWebUsageInformation(HttpRequest request, String message)
        {
            Debug.Assert(!String.IsNullOrEmpty(message));

            if (GetProductionFilter())
            {
                string eventMessage = "WEBUSAGE: " + request.Path + " " + message;
                LogInformationProduction(eventMessage);
            }
        }

        /// <summary>
        /// User Knowledge Gatering API for web service accesses
        /// </summary>
        /// <param name="context">The context for the message</param>
        /// <param name="serviceName">The name of the service to be written</param>
        /// <param name="message">The message to be written</param>
        public static void WriteWebServiceUsageInformation(HttpContext context, String serviceName, String message)
        {
            Debug.Assert(!String.IsNullOrEmpty(serviceName));
            Debug.Assert(!String.IsNullOrEmpty(message));

            if (GetProductionFilter())
            {
                string eventMessage = "WEBUSAGE: " + serviceName + " from " + context.Request.Path + " " + message;
                LogInformationProduction(eventMessage);
            }
        }

        /// <summary>
        /// Get the machine/computer name from a page requested
        /// </summary>
        /// <param name="request">The page requested with the remoteaddr</param>
        /// <returns>The machine name of the remoteaddr retrieved</returns>
        static private string GetRemoteHost(HttpRequest request)
        {
            String remoteHost = request.ServerVariables["REMOTE_HOST"];
            // Falls back to the client address when no host name is supplied. The result is null
            // when neither variable is set.
            if (String.IsNullOrEmpty(remoteHost))
            {
                remoteHost = request.ServerVariables["REMOTE_ADDR"];
            }
            return remoteHost;
        }

        /// <summary>
        /// Get the filter control for setting production filters
        /// </summary>
        /// <returns>True if it is ok to enter production information.</returns>
        static private bool GetProductionFilter()
        {
            // Production is the lowest detail requested here, so these entries pass whenever
            // Information events are allowed at all and the filter is at least Production.
            return FilterTest(EventLogEntryType.Information, InformationDetail.Production);
        }

        /// <summary>
        /// Log an information event to the event log
        /// </summary>
        /// <param name="message">The message to be logged</param>
        static private void LogInformationProduction(String message)
        {
            CommonWrite(message, EventLogEntryType.Information, InformationDetail.Production);
        }

        /// <summary>
        /// Write a warning message to the log.
        /// </summary>
        /// <param name="message">Message to be written</param>
        public static void WriteWarning(String message)
        {
            String eventMessage = message;
            CommonWrite(eventMessage, EventLogEntryType.Warning);
        }

        /// <summary>
        /// Write an error message to the log
        /// </summary>
        /// <param name="message">The error message to write to the log</param>
        public static void WriteError(String message)
        {
            CommonWrite(message, EventLogEntryType.Error);
        }

        /// <summary>
        /// Write an failure audit event to the log
        /// </summary>
        /// <param name="resourceName">The name of the protected resource.</param>
        public static void WriteFailureAudit(String resourceName)
        {
            // Audit entries reach the log only when LogInformation is the matching audit name or
            // All.
            CommonWrite("'" + resourceName + "' access denied.", EventLogEntryType.FailureAudit);
        }

        /// <summary>
        /// Write a failure audit event to the log.
        /// </summary>
        /// <param name="resourceName">The name of the protected resource</param>
        public static void WriteFailureAudit(String resourceName, HttpRequest request)
        {
            CommonWrite("'" + resourceName + "' access denied from " + GetRemoteHost(request), EventLogEntryType.FailureAudit);
        }

        /// <summary>
        /// Write a success audit event to the log.
        /// </summary>
        /// <param name="resourceName">The name of the protected resource</param>
        public static void WriteSuccessAudit(String resourceName)
        {
            CommonWrite("'" + resourceName + "' access granted.", EventLogEntryType.SuccessAudit);
        }

        /// <summary>
        /// Write an success audit event to the log.
        /// </summary>
        /// <param name="resourceName">The name of the protected resource</param>
        public static void WriteSuccessAudit(String resourceName, HttpRequest request)
        {
            CommonWrite("'" + resourceName + "' access granted from " + GetRemoteHost(request), EventLogEntryType.SuccessAudit);
        }

        /// <summary>
        /// Write the name, message and a call stack for an exception entry.
        /// </summary>
        /// <param name="exception">The exception to be written out.</param>
        /// <param name="includeInner">Include inner exceptions</param>
        public static void WriteException(Exception exception, bool includeInner = true)
        {
            string message = exception.GetType().ToString() + ": " + exception.Message;
                       // Every exception in the InnerException chain writes one Error entry plus
                       // one Debug stack entry. A chain of three exceptions therefore gives up to
                       // six entries.
                       WriteError(message);

            // Written only when the detail filter allows Debug. The error line above depends only
            // on the level filter.
            WriteInformation("Exception Stack Dump:" + exception.StackTrace, InformationDetail.Debug);

            // Prove functionality to obtain the inner exception from the last exception
            //
            if (exception.InnerException != null)
            {
                // Write the inner exception
                //
                WriteException(exception.InnerException, false);
            }
        }

        /// <summary>
        /// Check to see whether the event being evaluated is allowed in the log
        /// </summary>
        /// <param name="eventLogEntryType">The log event to be evaluated</param>
        /// <returns>True if allowed, false otherwise</returns>
        static private bool FilterTest(EventLogEntryType eventLogEntryType)
        {
            bool isOk = false;
            if (ms_logLevel != LogLevel.None)
            {
                if (ms_logLevel == LogLevel.All)
                {
                    isOk = true;
                }
                else
                {
                    // Compares enum names, so any level other than All passes only the entry type
                    // with the same name. For example, "Warning" lets warnings through but not
                    // errors, and "Information" blocks every audit, warning and error entry.
                    isOk = eventLogEntryType.ToString() == ms_logLevel.ToString();
                }
            }
            return isOk;
        }

        /// <summary>
        /// Check the informational filter as well as the log level filter
        /// </summary>
        /// <param name="eventLogEntryType">The event being evaluated</param>
        /// <param name="informationFilter">The information level being evaluated</param>
        /// <returns>True if allowed, false otherwise</returns>
        static private bool FilterTest(EventLogEntryType eventLogEntryType, InformationDetail informationFilter)
        {
            bool isOk = FilterTest(eventLogEntryType);
            if (isOk)
            {
                if (eventLogEntryType == EventLogEntryType.Information)
                {
                    // Relies on the declaration order of InformationDetail. An Information event
                    // passes only when the configured filter is at or above the requested detail.
                    // Other entry types ignore the detail.
                    isOk = ms_informationDetailFilter >= informationFilter;
                }
            }
            return isOk;
        }

        /// <summary>
        /// Write an event message to the log
        /// </summary>
        /// <param name="message">The message to be written to the log</param>
        /// <param name="eventLogEntryType">The type of event to be written</param>
        /// <param name="informationDetail">The information level of the event written</param>
        static private void CommonWrite(String message, EventLogEntryType eventLogEntryType, InformationDetail informationDetail)
        {
            Debug.Assert(!String.IsNullOrEmpty(message));

            // Check to see if the source name exists, if not create it.
            //     
            try
            {
                if (!EventLog.SourceExists(ms_logName))
                {
                    // Registering the source writes under HKEY_LOCAL_MACHINE. If Initialize fails
                    // here or in the catch below, the exception reaches the caller of the logging
                    // method.
                    Initialize("Application", ms_logName);
                }
            }
            catch (System.Security.SecurityException)
            {
                // If an exception is thrown on this "SourceExists", that
                // also means the code didn't have permissions to obtain
                // and set security on the yet-to-be-created event 
                // log.  Therefore, all that was needed was to call this routine
                // anyway!
                //
                Initialize("Application", ms_logName);
            }

            // Caps the text at 32765 characters, so a 40000-character message keeps its first
            // 32765 and drops the rest. A null message throws here.
            if (message.Length > 32765)
            {
                message = message.Substring(0, 32765);
            }

            // The event id is 10 plus the detail value, so a detail whose value is 2 gives id 12.
            // The category is the configured filter, not this entry's detail. This overload does
            // no filtering of its own, so callers run FilterTest first.
            EventLog.WriteEntry(ms_logName, message, eventLogEntryType, 10 + (int)informationDetail, (short)(int)ms_informationDetailFilter);
        }

        /// <summary>
        /// Initialize the source description.
        /// http://msdn.microsoft.com/library/default.asp?url=library/en-us/dndotnet/html/vbnq0209.asp
        /// </summary>
        /// <param name="log">The name of the log being initialized</param>
        /// <param name="source">The name of the source for filtering</param>
        static private void Initialize(String log, String source)
        {
            // Create EventLog handle and set it to the log.
            //     
            EventLog eventLog = new EventLog();
            eventLog.Log = log;

            // A null or blank source falls back to the log name.
            if (source == null || source.Trim().Length == 0)
            {
                source = log;
            }
            eventLog.Source = source;
            
            // Create and configure the source key.
            //                   
            byte[] security;
            security = Encoding.ASCII.GetBytes("");

            const string registryBase = @"SYSTEM\CurrentControlSet\Services\EventLog\";

            // Open the key for the event source.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(registryBase + log + @"\" + source);

            // Create the key if it does not exist yet.
            if (key == null)
            {
                // Creating the key needs write access to HKEY_LOCAL_MACHINE.
                key = Registry.LocalMachine.CreateSubKey(registryBase + log + @"\" + source);
            }

            Debug.Assert(key != null);

            // According to MSDN (msdn.microsoft.com/library/default.asp?url=/library/en-us/shellcc/platform/eventlog/writingtoaneventlog.asp),
            // EventMessageFile is used to store the event message text.  In our cases, it will point to the standard .Net event log file, as referenced
            // by the ASP.NET framework.
            object eventMessageFile = key.GetValue("EventMessageFile");
            // An existing EventMessageFile value is never overwritten.
            if (eventMessageFile == null)
            {
                RegistryKey eventLogKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\eventlog\Application\.NET Runtime 1.0 Events");

                if (eventLogKey != null)
                { 
                   object path = eventLogKey.GetValue("EventMessageFile", null, RegistryValueOptions.None);
                    if (path!=null)
                    { 
                        string correctPath = path + @"\\" +  Environment.Version.Major + "." + Environment.Version.Minor + "." + Environment.Version.Build + @"\\EventLogMessages.dll";

                   		// EventMessageFile is set only when the built path exists. Otherwise the
                   		// key is left without it and the lookup is repeated when the source is
                   		// next initialized.
                   		if (File.Exists(correctPath))
						{
							// The first OpenSubKey returned a read-only handle, so the key is
							// reopened writable before SetValue.
							key = Registry.LocalMachine.OpenSubKey(registryBase + log + @"\" + source, true);
                            key.SetValue("EventMessageFile", correctPath, RegistryValueKind.String);  
                        }
                    }
                    eventLogKey.Close();
                }
            }
            
            key.Close();
        }

        /// <summary>
        /// Write the message to the log at the id specified.
        /// 
        /// This method is here to support older dlog applications
        /// </summary>
        /// <param name="message">Message to be written into the log.</param>
        /// <param name="eventLogEntryType">The type and category of the item</param> 
        static private void DirectWrite(String message, EventLogEntryType eventLogEntryType)
        {
            Debug.Assert(!String.IsNullOrEmpty(message));
            Debug.Assert(eventLogEntryType != EventLogEntryType.Information, "Information events must be written with an information detail level.");

            // Warnings, errors and audits are written with event id 0 and the configured filter as
            // category.
            EventLog.WriteEntry(ms_logName, message, eventLogEntryType, 0, (short)(int)ms_informationDetailFilter);
        }
    }
}
