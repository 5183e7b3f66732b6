/*
 * Provides one shared log4net logger, reached through the static Write property and created when
 * the Log type is first initialised. If no log4net configuration exists yet, it first sets up a
 * rolling file appender on "normerex.log" that rolls by date and by size.
 */
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Config;

namespace CurveFits
{
    class Log
    {
        public static ILog Write { get { return _instance._log; } }

        readonly ILog _log;

        Log()
        {
            // An existing configuration is left untouched, so appender setup runs only when
            // nothing else has configured the repository.
            if (!LogManager.GetRepository().Configured)
            {
                var appender = new RollingFileAppender();
                appender.AppendToFile = true;
                appender.ImmediateFlush = true;
                appender.RollingStyle = RollingFileAppender.RollingMode.Composite;
                appender.File = "normerex.log";
                appender.Layout = new PatternLayout("%date [%thread] %level %logger - %message%newline%exception");
                // This is in bytes, so the file rolls over at roughly 10 MB.
                appender.MaxFileSize = 10000000;
                appender.ActivateOptions();
                BasicConfigurator.Configure(appender);
            }
            // The logger is named after the Log class itself, not after the calling class.
            _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        }  

        static readonly Log _instance = new Log();
    }
}
