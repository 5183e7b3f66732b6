/*
 * Adapts the plug-in ILog interface to a log4net logger named "Log". The constructor falls back to
 * the in-code rolling file setup only when the log4net repository is not configured yet. A later
 * XML load by Log4NetConfiguration resets and replaces that setup. As a MarshalByRefObject, it is
 * reached from other AppDomains through a proxy to this one instance.
 */
using log4net;
using log4net.Config;
using NormeRex.PlugIns.Logging;
using System;
using System.IO;

namespace NormeRex.Desktop.Logging
{
	public class Log : MarshalByRefObject, NormeRex.PlugIns.Logging.ILog
	{
		private readonly log4net.ILog _log;

		public Log()
		{
			_log = LogManager.GetLogger("Log");

			// An existing configuration, for example one loaded from XML, is left as it is.
			if (_log.Logger.Repository.Configured)
			{
				return;
			}

			var configurator = new BasicConfigurator();
			configurator.Configure();
		}

		public void SetApplicationName(string applicationName = null)
		{
			// For example, "Editor" gives an appId like "Editor (ab12cd34.xyz)". The random part
			// tells apart runs with the same name.
			string appName = applicationName ?? AppDomain.CurrentDomain.FriendlyName;
			var randomPart = Path.GetRandomFileName();

			GlobalContext.Properties["appId"] = $"{appName} ({randomPart})";
		}

		public void Trace(string message, Exception exception = null)
		{
			// log4net's ILog has no Trace method, so the level is passed to the underlying logger
			// directly. This type is passed as the caller boundary.
			_log.Logger.Log(GetType(), log4net.Core.Level.Trace, message, exception);
		}

		public void Debug(string message, Exception exception = null)
		{
			_log.Debug(message, exception);
		}

		public void Info(string message, Exception exception = null)
		{
			_log.Info(message, exception);
		}

		public void Warn(string message, Exception exception = null)
		{
			_log.Warn(message, exception);
		}

		public void Error(string message, Exception exception = null)
		{
			_log.Error(message, exception);
		}

		public void Fatal(string message, Exception exception = null)
		{
			_log.Fatal(message, exception);
		}
	}
}
