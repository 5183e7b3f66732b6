/*
 * Manages the log4net XML configuration file and the log files, which share the common application
 * data folder. Load and Configure first make sure the configuration file exists. The file comes
 * from the installation folder's template, or else from an embedded resource. Load resets log4net
 * and applies the file with a watcher, so later edits, such as Configure's root level change, take
 * effect while running. DeleteLogs and ZipLogs find log files by extension and report failures
 * through the injected ILog instead of throwing.
 */
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace NormeRex.Desktop.Logging
{
	public class Log4NetConfiguration : ILoggerConfiguration
	{
		public Log4NetConfiguration(ILog log, INormeRexDesktopLocations locations)
		{
			Log = log ?? throw new ArgumentNullException(nameof(log));
			Locations = locations ?? throw new ArgumentNullException(nameof(locations));

			// This literal matches Constants.LogConfigFileName, which the template and resource
			// lookups use.
			ConfigurationFilePath = Path.Combine(ApplicationDataFolder, "NormeRexLogging.config");
		}

		private ILog Log { get; }

		private INormeRexDesktopLocations Locations { get; }

		private string ApplicationDataFolder
		{
			get { return Locations.CommonAppData; }
		}

		private string ConfigurationFilePath { get; }

		public void Load()
		{
			if (!EnsureConfigFileExists())
			{
				return;
			}

			var configFile = new FileInfo(ConfigurationFilePath);

			// Resetting first drops the appender that Log's constructor may have set up in code.
			log4net.LogManager.ResetConfiguration();
			log4net.Config.XmlConfigurator.ConfigureAndWatch(configFile);
		}

		public void DeleteLogs()
		{
			try
			{
				// The first file that cannot be deleted ends the loop, and the files after it
				// stay.
				foreach (string file in EnumerateLogFiles())
				{
					File.Delete(file);
				}
			}
			catch (Exception e)
			{
				Log.Error("Failed to delete log files.", e);
			}
		}

		public string ZipLogs()
		{
			// Starts as null so the finally block can tell whether a copy was made;
			// Directory.Exists returns false for null.
			string copyDirectory = null;
			try
			{
				copyDirectory = CopyLogsToTempFolder();

				string archivePath = GenerateLogsArchivePath();

				System.IO.Compression.ZipFile.CreateFromDirectory(copyDirectory, archivePath);

				return archivePath;
			}
			catch (Exception e)
			{
				Log.Error("Failed to zip log files.", e);
				// A null result tells the caller that no archive was made.
				return null;
			}
			finally
			{
				// The temporary copy is removed whether or not the archive was created.
				if (Directory.Exists(copyDirectory))
					Directory.Delete(copyDirectory, true);
			}
		}

		private string CopyLogsToTempFolder()
		{
			string temp = Path.Combine(Path.GetTempPath(), $"{ShortGuid.NewGuid()}");
			Directory.CreateDirectory(temp);

			foreach (var file in EnumerateLogFiles())
			{
				var fileName = Path.GetFileName(file);
				var copy = Path.Combine(temp, fileName);
				// File.Copy throws if the target exists, but names from one folder are unique.
				File.Copy(file, copy);
			}

			return temp;
		}

		private string GenerateLogsArchivePath()
		{
			string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			// Example: a call at 14:05:09 on 27 June 2024 gives "NormeRex Desktop Logs
			// 24-06-27_14-05-09.zip". Two calls within one second get the same name, and the
			// second one fails.
			string name = string.Format("NormeRex Desktop Logs {0:yy-MM-dd_HH-mm-ss}.zip", DateTime.Now);

			return Path.Combine(folder, name);
		}

		private IEnumerable<string> EnumerateLogFiles()
		{
			IEnumerable<string> Enumerate(string pattern)
			{
				return Directory.EnumerateFiles(ApplicationDataFolder, pattern);
			}

			// Matches current files like "X.log" and rolled ones like "X.log.1". Union removes any
			// file that both patterns return.
			return Enumerate($"*{Constants.LogFileExtension}")
				.Union(Enumerate($"*{Constants.LogFileExtension}.*"));
		}

		public void Configure(LoggerOptions options)
		{
			if (!EnsureConfigFileExists())
			{
				return;
			}

			string level = options.Level.GeXmlString();
			ModifyLoggerLevel(level);
		}

		public LoggerOptions GetCurrent()
		{
			var value = GetLoggerLevelXmlString().Parse();
			return new LoggerOptions(value);
		}

		private string GetLoggerLevelXmlString()
		{
			var doc = GetLoggerConfigDocument();
			// Null when the file has no root level value attribute.
			return GetOrCreateLevelNode(doc)?.Value;
		}

		private void ModifyLoggerLevel(string level)
		{
			var doc = GetLoggerConfigDocument();

			var node = GetOrCreateLevelNode(doc);

			// A configuration without that attribute is left unchanged and is not saved.
			if (node == null)
			{
				return;
			}

			node.Value = level;

			doc.Save(ConfigurationFilePath);
		}

		private XmlDocument GetLoggerConfigDocument()
		{
			var doc = new XmlDocument();

			doc.Load(ConfigurationFilePath);

			return doc;
		}

		private static XmlNode GetOrCreateLevelNode(XmlDocument doc)
		{
			// Selects the value attribute of the level element under root; returns null when it is
			// absent.
			string path = "/log4net/root/level/@value";

			return doc.SelectSingleNode(path);
		}

		private bool EnsureConfigFileExists()
		{
			try
			{
				EnsureConfigFileUnsafe();
				return true;
			}
			catch (Exception e)
			{
				Log.Error("Failed to create the logging configuration file.", e);
				return false;
			}
		}

		private void EnsureConfigFileUnsafe()
		{
			// An existing file is kept, so edits made to it survive.
			if (File.Exists(ConfigurationFilePath))
			{
				return;
			}

			string configTemplatePath = GetTemplateConfigPath();
			if (File.Exists(configTemplatePath))
			{
				// The installation folder's template takes precedence over the embedded default.
				File.Copy(configTemplatePath, ConfigurationFilePath);
				return;
			}

			string contents = GenerateDefaultLoggingConfig();
			File.WriteAllText(ConfigurationFilePath, contents);
		}

		private string GetTemplateConfigPath()
		{
			string folder = Locations.InstallationFolder;
			return Path.Combine(folder, Constants.LogConfigFileName);
		}

		private string GenerateDefaultLoggingConfig()
		{
			var assembly = System.Reflection.Assembly.GetExecutingAssembly();
			// For an assembly named "A", the resource looked up is "A.NormeRexLogging.config".
			string name = assembly.GetName().Name + $".{Constants.LogConfigFileName}";
			using (var stream = assembly.GetManifestResourceStream(name))
			{
				if (stream is null)
				{
					// Throwing here makes EnsureConfigFileExists log the error and return false.
					throw new Exception("Internal logging configuration exception.");
				}

				using (var reader = new StreamReader(stream, Encoding.UTF8))
				{
					return reader.ReadToEnd();
				}
			}
		}
	}
}
