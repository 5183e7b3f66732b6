/*
 * Runs the logging startup in order. It loads the configuration file, then sets the appId context
 * property, then writes a first Info entry.
 */
using NormeRex.PlugIns.Logging;
using System;

namespace NormeRex.Desktop.Logging
{
	public class LogInitializer : ILogInitializer
	{
		public LogInitializer(ILoggerConfiguration configuration, ILog log)
		{
			Configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
			Log = log ?? throw new ArgumentNullException(nameof(log));
		}

		private ILoggerConfiguration Configuration { get; }

		private ILog Log { get; }

		public void Init(string applicationName)
		{
			// Loading first means the entry below goes to the log4net setup from the XML file.
			Configuration.Load();
			Log.SetApplicationName(applicationName);
			Log.Info($"Logger initialized for {applicationName}.");
		}
	}
}
