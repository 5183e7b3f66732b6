/*
 * Gives the application one shared log4net logger plus helpers that format sizes and log memory
 * and storage use. A private singleton, created when the class is first used, configures log4net
 * with a rolling file appender if nothing has configured it yet, then holds the named ILog that
 * Write exposes. The static Trace, Debug, Info, Warn and Error helpers forward to that ILog.
 * Memory and folder-size logging run on thread-pool threads, so callers do not wait on performance
 * counters or folder scans.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using log4net;
using log4net.Appender;
using log4net.Layout;


namespace NormeRex.Common
{
    public class Logger
    {
        private readonly ILog _write;

        /// <summary>
        /// Configuration is skipped when the repository is already configured, so a setup made
        /// earlier elsewhere is kept.
        /// </summary>
        private Logger()
        {
            if (!LogManager.GetRepository().Configured)
            {
                ConfigLogger();
            }

            _write = LogManager.GetLogger("NormeRex.Common.Logger");
        }
 
        /// <summary>
        /// Static initialization creates the one instance, so configuration runs once per
        /// application domain.
        /// </summary>
        private static readonly Logger Instance = new Logger();
 
        public static ILog Write
        {
            get { return Instance._write;}
        }

        public static void Trace(string message, Exception exception = null)
        {
            // ILog has no Trace method, so the entry goes through the underlying ILogger with
            // Level.Trace. The declaring type (Logger) marks the stack boundary used for caller
            // location.
            Write.Logger.Log(MethodBase.GetCurrentMethod().DeclaringType, log4net.Core.Level.Trace, message, exception);
        }

        /// <summary>
        /// Also chosen for Error(msg, null), because Exception is a more specific type than object.
        /// </summary>
        public static void Error(string message, Exception exception = null)
        {
            Write.Error(message, exception);
        }

        public static void Debug(string message, Exception exception = null)
        {
            Write.Debug(message, exception);
        }

        /// <summary>
        /// Writes under CommonApplicationData, rolling by date and by size at about 10 MB.
        /// MinimalLock opens the file only while writing, so other processes can write to the same
        /// log. Each entry shows the appId context property.
        /// </summary>
        private static void ConfigLogger()
        {
            const string pattern = "%date %level (%property{appId}) - %message%newline%exception";

            var layout = new PatternLayout(pattern);
            layout.ActivateOptions();

            var rollingFileAppender = new RollingFileAppender()
            {
                AppendToFile = true,
                ImmediateFlush = true,
                RollingStyle = RollingFileAppender.RollingMode.Composite,
                File = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"NormeRex\NormeRex Desktop\NormeRexDesktop.log"),
                Layout = layout,
                LockingModel = new FileAppender.MinimalLock(),
                MaxFileSize = 10000000, //10MB
                Threshold = log4net.Core.Level.All
            };
            rollingFileAppender.ActivateOptions();

            var list = log4net.Config.BasicConfigurator.Configure(rollingFileAppender);
        }


        /// <summary>
        /// Queries OS performance counters for this process private memory consumption.
        /// </summary>
        /// <returns>Returns the memory consumption formatted string</returns>
        private static string GetWorkingSetPrivateInfo()
        {
            Process currentProcess = null;
            PerformanceCounter counter = null;

            try
            {
                currentProcess = Process.GetCurrentProcess();
                counter = new PerformanceCounter
                {
                    CategoryName = "Process",
                    CounterName = "Working Set - Private",
                    InstanceName = currentProcess.ProcessName
                };
                // Returns null on any failure, and the caller uses that null to choose its
                // fallback message.
                var value = counter.NextValue();
                return MemSizeToString(value);
            }
            catch (Exception ex)
            {
                Trace("Failed to obtain the OS Performance Counter value for the current process.", ex);
                return null;
            }
            finally
            {
                currentProcess?.Dispose();
                counter?.Dispose();
            }
        }

        private static string MemSizeToString(float bytes)
        {
            return GetMemSizeFormatted((long)bytes);
        }

        public static string GetMemSizeFormatted(double bytes)
        {
            return GetMemSizeFormatted((long) bytes);
        }

        public static string GetMemSizeFormatted(int bytes)
        {
            return GetMemSizeFormatted((long) bytes);
        }

        public static string GetMemSizeFormatted(uint bytes)
        {
            return GetMemSizeFormatted((long) bytes);
        }

        public static string GetMemSizeFormatted(ulong bytes)
        {
            return GetMemSizeFormatted((long) bytes);
        }

        /// <summary>
        /// Uses 1024 steps with KB, MB and GB labels: 1023 gives "1023B", 1536 gives "1.50KB", and
        /// 5368709120 gives "5.00GB". Other overloads cast to long first, so a double or float
        /// loses its fraction.
        /// </summary>
        public static string GetMemSizeFormatted(long bytes)
        {
            double n = bytes;
            if (n < 1024) // 1024B = 1 KiB
            {
                return $"{n:F0}B";
            }

            n = n / 1024.0; // convert B to KiB
            if (n < 1024) // 1024KiB = 1 MiB
            {
                return $"{n:F2}KB";
            }

            n = n / 1024.0; // convert KiB to MiB
            if (n < 1024) // 1024MiB = 1 GiB
            {
                return $"{n:F2}MB";
            }

            n = n / 1024.0; // convert MiB to GiB
            return $"{n:F2}GB";
        }

        /// <summary>
        /// CallerMemberName fills memberName with the caller's name. The reading is taken when the
        /// pool runs the work item, which can be after the call returns. A sample line is "Load:
        /// Current memory consumption: 12.34MB. Called by Open".
        /// </summary>
        public static void LogMemoryConsumption(string description = null, [CallerMemberName] string memberName = null)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                string info = description == null ? null : description + ": ";
                var callerMember = "Called by " + memberName;
                var consumptionInMbytes = GetWorkingSetPrivateInfo();

                var mem = string.IsNullOrEmpty(consumptionInMbytes) ?
                    "Unable to get the memory (RAM) size consumed by the process." :
                    "Current memory consumption: " + consumptionInMbytes + ".";

                Logger.Write.Debug(info + mem + " " + callerMember);
            });
        }

        /// <summary>
        /// The folder scan runs on a pool thread, so the logged size reflects the folder's state at
        /// that time.
        /// </summary>
        public static void LogStorageState(uint numberVersions, string rootFolder)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                var tmpSizeBytes = GetDirectorySize(rootFolder);
                Logger.Write.Debug($"Number of results versions: {numberVersions}. Total TEMP folder size: {GetMemSizeFormatted(tmpSizeBytes)}");
            });
        }

        /// <summary>
        /// Recursive sum of file lengths. Any exception inside a folder makes that folder's whole
        /// total zero, including files already counted at that level, while sibling folders still
        /// count.
        /// </summary>
        private static long GetDirectorySize(string path)
        {
            try
            {
                long size = Directory.EnumerateFiles(path).Sum(item => new FileInfo(item).Length);
                return Directory.EnumerateDirectories(path).Sum(GetDirectorySize) + size;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// An entry marked with the area it comes from (a name or a security manager LogSource).
        /// </summary>
        public static void Debug(string message, object source)
        {
            Write.Debug($"[{source}] {message}");
        }

        public static void Warn(string message, Exception exception = null)
        {
            Write.Warn(message, exception);
        }

        /// <summary>
        /// An information entry marked with the area it comes from.
        /// </summary>
        public static void Info(string message, object source)
        {
            Write.Info($"[{source}] {message}");
        }

        /// <summary>
        /// An error entry marked with the area it comes from.
        /// </summary>
        public static void Error(string message, object source)
        {
            Write.Error($"[{source}] {message}");
        }
    }
}
