/*
 * Sets up log4net in code with one rolling file appender, for the case where the repository has no
 * configuration yet. The layout is built and activated first, then passed into the appender, which
 * is activated and handed to log4net's own BasicConfigurator. The log file sits under the common
 * application data folder, in company and product subfolders.
 */
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using NormeRex.PlugIns;
using System;
using System.IO;

namespace NormeRex.Desktop.Logging
{
	internal class BasicConfigurator
	{
		public void Configure()
		{
			log4net.Config.BasicConfigurator.Configure(CreateAppender());
		}

		private RollingFileAppender CreateAppender()
		{
			PatternLayout layout = CreateLayout();

			RollingFileAppender appender = CreateAppender(layout);
			// log4net applies properties such as File only on ActivateOptions, so the appender
			// must be activated before it is registered.
			appender.ActivateOptions();

			return appender;
		}

		private RollingFileAppender CreateAppender(PatternLayout layout)
		{
			return new RollingFileAppender
			{
				AppendToFile = true,
				ImmediateFlush = true,
				RollingStyle = RollingFileAppender.RollingMode.Composite,
				File = ComposeLogPath(),
				Layout = layout,
				LockingModel = new FileAppender.MinimalLock(),
				Threshold = Level.All,
			};
		}

		private static PatternLayout CreateLayout()
		{
			// The appId property is filled in by Log.SetApplicationName through log4net's global
			// context.
			var layout = new PatternLayout("%date %level (%property{appId}) - %message%newline%exception");
			layout.ActivateOptions();
			return layout;
		}

		private string ComposeLogPath()
		{
			return Path.Combine
			(
				Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
				ApplicationInformation.CompanyName,
				ApplicationInformation.ProductName,
				Constants.LogFileName
			);
		}
	}
}
