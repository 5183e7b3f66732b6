namespace NormeRex.DataCertification.Logging
{
    using System;
    using System.IO;
    using System.Reflection;
    using log4net;
    using log4net.Config;

    public class Log
    {
        /// <summary>
        /// Starts with a backslash because Path.GetDirectoryName returns the folder without a
        /// trailing separator.
        /// </summary>
        private const string LoggingConfig = "\\NormeRexLogging.config";

        /// <summary>
        /// Runs once, before the first call to either For method, so every logger is handed out
        /// only after configuration is loaded and the file is being watched.
        /// </summary>
        static Log()
        {
            var config = XmlConfigurator.ConfigureAndWatch(new FileInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + LoggingConfig));
        }

        /// <summary>
        ///     Returns a <c>ILog</c> instance for the supplied object instance.
        /// </summary>
        /// <param name="loggedObject">
        ///     The <c>object</c> instance that the <c>ILog</c> instance will log for.
        /// </param>
        public static ILog For(object loggedObject)
        {            
            // A null object maps to typeof(object), which the Type overload turns into an empty
            // logger name.
            return For(loggedObject != null ? loggedObject.GetType() : typeof(object));
        }

        /// <summary>
        ///     Returns a <c>ILog</c> instance for the supplied type.
        /// </summary>
        /// <param name="objectType">
        ///     The <c>Type</c> instance that the <c>ILog</c> instance will log for.
        /// </param>
        public static ILog For(Type objectType)
        {            
            // Uses the short type name, so same-named types in different namespaces share one
            // logger.
            return LogManager.GetLogger(objectType != typeof (object) ? objectType.Name : string.Empty);
        }
    }
}
