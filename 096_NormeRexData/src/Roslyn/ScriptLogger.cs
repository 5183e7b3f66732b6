namespace NormeRex.Data.Roslyn
{
    using System;
    using System.IO;

    /// <summary>
    /// Appends the script's log lines to one file, tagged with the event that runs the script.
    /// </summary>
    public class ScriptLogger : MarshalByRefObject, IScriptLogger
    {
        private readonly string _logsFilePath;
        private readonly EventType? _eventType;

        /// <summary>
        /// Static, so the level and template set through one logger apply to every logger in the
        /// process.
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

        public ScriptLogger(string logsFilePath, EventType? eventType)
        {
            _logsFilePath = logsFilePath;
            _eventType = eventType;
        }

        public void Write(string message, LogLevel level)
        {
            // Nothing is written when logging is off, when the level is above the minimum, or
            // when no file path is set.
            if (_minLogLevel == MinimumLogLevel.None || (int)level > (int)_minLogLevel || string.IsNullOrEmpty(_logsFilePath))
            {
                return;
            }

            var lineToWrite = GetLineFromData(message, level);

            var dir = Path.GetDirectoryName(_logsFilePath);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            File.AppendAllText(_logsFilePath, lineToWrite);
        }

        private string GetLineFromData(string message, LogLevel level)
        {
            // With no template set, the default gives e.g. "2024-01-05 10:00:00,000 [Summary]
            // ReportScript Event: msg".
            var template = !string.IsNullOrEmpty(_template) ? _template : _defaultTemplate;

            string eventType = _eventType.HasValue ? _eventType.ToString() : "ReportScript";
            var now = DateTime.Now;

            var line = template
                .Replace(DayTemplate, now.ToString(DateTimeFormat))
                .Replace(DateTemplate, now.ToString(DateTimeFormat))
                .Replace(EventTemplate, eventType)
                .Replace(EventLongTemplate, eventType)
                .Replace(LevelTemplate, level.ToString())
                .Replace(LevelLongTemplate, level.ToString())
                .Replace(MessageTemplate, message)
                .Replace(MessageLongTemplate, message);

            if (!line.EndsWith("\n"))
            {
                line += Environment.NewLine;
            }

            return line;
        }

        public void SetMinimumLevel(MinimumLogLevel level)
        {
            _minLogLevel = level;
        }

        public void SetLogTemplate(string template)
        {
            _template = template;
        }
    }
}
