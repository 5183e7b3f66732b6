/*
 * Appends formatted lines to a script log file. Each line comes from a template of placeholders
 * filled with a timestamp, the event type, the level and the message. The minimum level and the
 * template are static, so setting either through any instance changes it for every ScriptLogger in
 * the same application domain.
 */
using System;
using System.IO;
using NormeRex.Data.Roslyn;
using Support;

namespace NormeRex.PlugIns.Scripts
{
    public class ScriptLogger : MarshalByRefObject, IScriptLogger
    {
        private readonly string _logsFilePath;
        private readonly EventType? _eventType;

        /// <summary>
        /// Static, so it is shared across all instances.
        /// </summary>
        private static MinimumLogLevel _minLogLevel = MinimumLogLevel.Detailed;
        private static string _template;

        private const string DayTemplate = "{d}";
        private const string DateTemplate = "{date}";
        private const string EventTemplate = "{e}";
        private const string EventLongTemplate = "{event}";
        private const string LevelTemplate = "{l}";
        private const string LevelLongTemplate = "{level}";
        private const string MessageTemplate = "{m}";
        private const string MessageLongTemplate = "{message}";
        private const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss,fff";

        private readonly string _defaultTemplate = $"{DayTemplate} [{LevelTemplate}] {EventTemplate} Event: {MessageTemplate}";

        public ScriptLogger(string logsFilePath, EventType? eventType) {
            _logsFilePath = logsFilePath;
            _eventType = eventType;
        }

        public void Write(string message, LogLevel level) {
            // A message is dropped when logging is set to None, when its level's numeric value
            // exceeds the minimum's, or when no path is set.
            if (_minLogLevel == MinimumLogLevel.None || (int)level > (int)_minLogLevel || string.IsNullOrEmpty(_logsFilePath)) {
                return;
            }

            var lineToWrite = GetLineFromData(message, level);

            // A bare file name gives an empty directory and skips creation. Otherwise a missing
            // directory is created before the append.
            var dir = Path.GetDirectoryName(_logsFilePath);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir)) {
                var info = Directory.CreateDirectory(dir);
            }
            File.AppendAllText(_logsFilePath, lineToWrite);
        }

        private string GetLineFromData(string message, LogLevel level) {
            // A null or empty template falls back to the default. With no event type, the default
            // yields "<timestamp> [<level>] ReportScript Event: <message>".
            var template = !string.IsNullOrEmpty(_template) ? _template : _defaultTemplate;

            string eventType = _eventType.HasValue ? _eventType.ToString() : "ReportScript";
            var now = DateTime.Now;

            // Short and long tokens are aliases for each other. The message is substituted after
            // the date, event and level tokens, so those tokens inside a message stay literal.
            var line = template
                                .Replace(DayTemplate, now.ToString(DateTimeFormat))
                                .Replace(DateTemplate, now.ToString(DateTimeFormat))
                                .Replace(EventTemplate, eventType)
                                .Replace(EventLongTemplate, eventType)
                                .Replace(LevelTemplate, level.ToString())
                                .Replace(LevelLongTemplate, level.ToString())
                                .Replace(MessageTemplate, message)
                                .Replace(MessageLongTemplate, message);

            // Ends each entry with a newline unless the template or message already supplies one.
            if (!line.EndsWith("\n")) {
                line += Environment.NewLine;
            }

            return line;
        }

        public void SetMinimumLevel(MinimumLogLevel level) {
            _minLogLevel = level;
        }

        public void SetLogTemplate(string template) {
            _template = template;
        }
    }
}
