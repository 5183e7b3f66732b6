using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.IO;

using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;

namespace NormeRex.Desktop.Nivo.Automation
{
    /// <summary>
    /// Provides a session interface to the Nivo web application.
    /// </summary>
    public class Session : IObservable<StatusMessage>, IDisposable
    {
        #region Constructors

        /// <summary>Initializes a new instance of Session.</summary>
        /// <param name="nivoPages">
        /// The <see cref="INivoPages"/> object for the Nivo website.
        /// </param>
        /// <param name="settings">
        /// Settings required to create and manage the session.
        /// </param>
        /// <param name="fileStorage">
        /// An <see cref="IFileStorage"/> plug-in for general file operations.
        /// </param>
        /// <param name="log">
        /// An <see cref="ILog"/> plug-in for logging.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <list type="bullet">
        /// <item><description>
        /// <i>nivoPages</i> is <b>null</b>.
        /// </description></item>
        /// <item><description>
        /// <i>settings</i> is <b>null</b>.
        /// </description></item>
        /// <item><description>
        /// <i>fileStorage</i> is <b>null</b>.
        /// </description></item>
        /// <item><description>
        /// <i>log</i> is <b>null</b>.
        /// </description></item>
        /// </list>
        /// </exception>
        public Session(INivoPages nivoPages, SessionSettings settings, IFileStorage fileStorage, ILog log)
        {
            _nivoPages = nivoPages ?? throw new ArgumentNullException(nameof(nivoPages));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _fileStorage = fileStorage ?? throw new ArgumentNullException(nameof(fileStorage));
            _log = log ?? throw new ArgumentNullException(nameof(log));

            // Each session gets its own log file under the temp folder, named by a fresh
            // ShortGuid, so concurrent sessions do not read each other's driver output.
            _logFilePath = Path.Combine(Path.GetTempPath(), $"{ShortGuid.NewGuid()}.log");

            // The watcher is built on first use, so a missing downloads folder surfaces only when
            // a measurement is exported and never stops the constructor. A failed creation is
            // cached by Lazy and rethrown on every later use.
            _fileSystemWatcher = new Lazy<FileSystemWatcher>(
                () =>
                {
                    try
                    {
                        return new FileSystemWatcher(Settings.DownloadsFolder);
                    }
                    catch (Exception ex)
                    {
                        throw new NivoConfigurationException("NormeRex Measurements folder is not available.", ex);
                    }
                },
                LazyThreadSafetyMode.ExecutionAndPublication
            );

            BrowserSettings driverSettings = new BrowserSettings(
                DownloadsFolder: Settings.DownloadsFolder,
                LogFilePath: _logFilePath,
                ShowBrowser: settings.ShowBrowser,
                ShowConsole: Settings.ShowConsole
            );

            // The driver is started at most once per session, on first use, because Lazy caches
            // the task. A faulted creation stays cached, so every later call on this session fails
            // with the same exception.
            _chromeDriver = new Lazy<Task<ChromeDriver>>(
                async () =>
                {
                    SetState("Initializing");
                    return await CreateDriverAsync(driverSettings);
                }
            );
        }

        #endregion

        #region Properties

        /// <summary>The constant string "NormeRex Desktop Automation". Does not change.</summary>
        /// <remarks>
        /// New Nivo sessions are established using this value as the Nivo username.
        /// </remarks>
        public const string DefaultNivoUserName = "NormeRex Desktop Automation";

        /// <summary>
        /// The specialized <see cref="INivoPages"/> object for the Nivo website.
        /// </summary>
        private INivoPages NivoPages
        {
            get { return _nivoPages; }
        }


        /// <summary>
        /// This session's settings.
        /// </summary>
        private SessionSettings Settings
        {
            get { return _settings; }
        }

        /// <summary>
        /// An <see cref="IFileStorage"/> plug-in.
        /// </summary>
        private IFileStorage FileStorage
        {
            get { return _fileStorage; }
        }

        /// <summary>
        /// An <see cref="ILog"/> plug-in.
        /// </summary>
        private ILog Log
        {
            get { return _log; }
        }

        /// <summary>
        /// Contains a list of protocol file names by this session.
        /// </summary>
        /// <remarks>
        /// Use <see cref="Session.ReloadProtocols"/> to re-initialize this object
        /// with the list of protocols from the Nivo website.
        /// </remarks>
        public List<string> Protocols
        {
            get { return _protocols; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Logs into Nivo website (if necessary) and retrieves the list of available 
        /// protocols. The protocol list will be stored in the Protocols property.
        /// <see cref="Session.Protocols"/>
        /// </summary>
        /// <returns>
        /// A boolean value indicating whether the protocols were successfully loaded.
        /// </returns>
        public async Task<bool> ReloadProtocols()
        {
            Log.Debug("Session.ReloadProtocols called.", nameof(Session));
            // The list is emptied before loading, so on failure Protocols stays empty and does not
            // hold stale entries.
            Protocols.Clear();
            LogoutScope scope = null;
            try
            {
                var driver = await _chromeDriver.Value;
                // Opening the scope logs in. Every path then disposes it in the finally block,
                // which logs out and sends a Completed to observers.
                scope = await LogoutScope.OpenAsync(this, Log);

                SetState("Loading list of protocols");

                foreach (var protocolInfo in
                    driver.
                        FindElementById("protocol_list").
                        FindElements(By.XPath("li")))
                {
                    // Each list item's id is taken as the protocol name. MeasureAndExport looks
                    // the protocol up by this same id.
                    Protocols.Add(protocolInfo.GetAttribute("id"));
                }

                SendCompleted();
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("Nivo reload protocols failed.", ex);
                SendError(ex);
                return false;
            }
            finally
            {
                scope?.Dispose();
                LogDriverMessages();
            }
        }

        /// <summary>
        /// Performs measurements and exports measurements to the common NormeRex directory.
        /// </summary>
        /// <param name="protocolName">
        /// The name of a measurement protocol as specified on Nivo website.
        /// </param>
        /// <returns>
        /// A string with a path to the exported measurements file, or an empty string
        /// if the measurements failed.
        /// </returns>
        public async Task<string> MeasureAndExport(string protocolName)
        {
            Log.Debug($"Session.MeasureAndExport called for protocol \"{protocolName}\".", nameof(Session));

            if (string.IsNullOrEmpty(protocolName))
            {
                SendError(new ArgumentException("Value cannot be null or empty.", nameof(protocolName)));
                return string.Empty;
            }

            LogoutScope scope = null;
            try
            {
                var driver = await _chromeDriver.Value;
                scope = await LogoutScope.OpenAsync(this, Log);

                IWebElement protocolLink = GetElement(
                    GetElement(
                        driver.FindElementById("protocol_list"),
                        By.XPath($"li[@id={ToXPathLiteral(protocolName)}]"),
                        "The specified protocol is not available."
                    ),
                    By.XPath("div/a[@target='content_window']"),
                    "The specified protocol could not be measured."
                );

                SetState("Waiting for measurements to complete");

                protocolLink.Click();

                driver.
                    FindElementById($"measurementCommentArea").
                    SendKeys(
                        $"Started by NormeRex Nivo Launcher at " +
                        $"{DateTime.Now.ToShortTimeString()} on {DateTime.Now.ToShortDateString()}"
                    );

                // The measurement starts through the page's own script, not a button click, after
                // the comment has been typed.
                driver.ExecuteScript("startDialogClose(true)");

                // The one-second pause gives the start dialog time to close before its popup is
                // dismissed and the results tab is opened.
                await Task.Delay(TimeSpan.FromSeconds(1));
                
                driver.ExecuteScript("$.magnificPopup.instance.close()");
                driver.
                    FindElementById($"ui-id-3").
                    Click();

                // Downloads must be allowed through the DevTools command before the export click.
                // Headless Chrome can otherwise skip the download, and the file would never reach
                // the watched folder.
                driver.ExecuteChromeCommand(
                    commandName: "Page.setDownloadBehavior",
                    commandParameters: new Dictionary<string, object>
                    {
                        { "behavior", "allow" },
                        { "downloadPath", Settings.DownloadsFolder }
                    }
                );
                IWebElement button = driver.FindElementById($"btnSaveXLSXExport");

                SetState("Exporting measurements");

                button.Click();

                string filePath = await DownloadResult(protocolName);
                // Getting here only means that a watcher event was seen. The existence check
                // guards against a file that was removed or renamed after the event.
                if(File.Exists(filePath))
                {
                    SendCompleted();
                    return filePath;
                }
                else
                {
                    SendError(new NivoExecutionException("The measurements file was not exported to Measurements folder."));
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Nivo measurements failed.", ex);
                SendError(ex);
                return string.Empty;
            }
            finally
            {
                scope?.Dispose();
                LogDriverMessages();
            }
        }

        /// <summary>
        /// Builds an XPath string literal for the specified value.
        /// </summary>
        /// <param name="value">The text to quote.</param>
        /// <returns>An XPath expression that evaluates to <i>value</i>.</returns>
        private static string ToXPathLiteral(string value)
        {
            // XPath 1.0 literals have no escape character, so the value is wrapped in whichever
            // quote kind it lacks. A value without double quotes, such as Plate 1, gives "Plate
            // 1".
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }

            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }

            // Used only when the value holds both quote kinds, so no single literal can carry it.
            // Each double quote becomes its own single-quoted piece. Example: a"b'c gives
            // concat("a", '"', "b'c").
            return "concat(\"" + value.Replace("\"", "\", '\"', \"") + "\")";
        }

        /// <summary>
        /// Awaits a Nivo XLSX file in the downloads folder.
        /// </summary>
        /// <param name="protocolName">Nivo measurement protocol name.</param>
        /// <returns>
        /// A string containing the download file name.
        /// </returns>
        /// <exception cref="NivoExecutionException">
        /// XLSX file containing measurement results is not created by the Nivo system within 1 minute.
        /// </exception>
        private async Task<string> DownloadResult(string protocolName)
        {
            TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();
                
            FileSystemWatcher fileWatcher = _fileSystemWatcher.Value;

            void ResultFileHandler(object obj, FileSystemEventArgs e)
            {
                // The first matching Created or Changed event wins. Events are stopped and the
                // handlers are removed so the shared watcher is left unhooked for the next call,
                // and TrySetResult ignores any duplicate event already in flight.
                fileWatcher.EnableRaisingEvents = false;
                fileWatcher.Created -= ResultFileHandler;
                fileWatcher.Changed -= ResultFileHandler;

                tcs.TrySetResult(e.FullPath);
            }

            fileWatcher.Created += ResultFileHandler;
            fileWatcher.Changed += ResultFileHandler;
            // The filter matches only files that start with the protocol name and end in .xlsx, so
            // other downloads landing in the same folder do not complete the wait.
            fileWatcher.Filter = $"{protocolName}*.xlsx";
            fileWatcher.EnableRaisingEvents = true;

            ThreadPool.QueueUserWorkItem(
                obj =>
                {
                    // This holds a thread-pool thread for the full minute even when the file
                    // arrives early. After the minute, the wait fails only if no file was
                    // reported.
                    Thread.Sleep(TimeSpan.FromMinutes(1));

                    if(tcs.Task.IsCompleted)
                    {
                        return;
                    }

                    tcs.TrySetException(
                        new NivoExecutionException(
                            "No matching new Nivo XLSX files found at " +
                            $"{Settings.DownloadsFolder} that were created within last 1 minute."
                        )
                    );
                }
            );

            // The path is returned as soon as the file is created or first changed, which may be
            // before the browser has finished writing it.
            return await tcs.Task;
        }

        /// <summary>
        /// Writes new Chrome Driver log output to the host application log.
        /// </summary>
        private void LogDriverMessages()
        {
            // The reader is opened once and kept, so each call logs only the text added since the
            // last read. FileShare.ReadWrite lets ChromeDriver keep writing to the file while it
            // is open.
            if (_logReader == null)
            {
                // No driver output exists yet when the driver was never started or failed early.
                if (!File.Exists(_logFilePath))
                {
                    return;
                }

                _logReader = new StreamReader(
                  File.Open(_logFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)
              );
            }

            string result = _logReader.ReadToEnd().Trim();
            if (!string.IsNullOrWhiteSpace(result))
            {
                Log.Debug(
                    $"### Chrome Driver Logs:{Environment.NewLine}{result}{Environment.NewLine}###",
                    nameof(Session)
                );
            }
        }

        /// <summary>
        /// Creates and initializes an instance of <see cref="ChromeDriver"/> asynchronously.
        /// </summary>
        /// <param name="settings">Driver settings to use for the new instance.</param>
        /// <returns>
        /// A <see cref="Task"/> object that represents the asynchronous operation.
        /// </returns>
        private static Task<ChromeDriver> CreateDriverAsync(BrowserSettings settings)
        {
            TaskCompletionSource<ChromeDriver> tcs = new TaskCompletionSource<ChromeDriver>();

            // Driver creation blocks while chromedriver and Chrome start, so it runs on a
            // thread-pool thread. Any failure is wrapped as a configuration error.
            ThreadPool.QueueUserWorkItem(
                  obj =>
                  {
                      try
                      {
                          ChromeDriver result = CreateDriver(settings);
                          tcs.SetResult(result);
                      }
                      catch (Exception ex)
                      {
                          tcs.SetException(new NivoConfigurationException("Unable to reach a Nivo website. Please review your configuration.", ex));
                      }
                  }
            );

            return tcs.Task;
        }



        /// <summary>
        /// Creates an instance of the Nivo client website user interface driven by Selenium Chrome
        /// Driver.
        /// </summary>
        /// <param name="settings">Driver settings to use for the new instance.</param>
        /// <returns>An instance of <see cref="ChromeDriver"/>.</returns>
        /// <remarks>The caller is responsible for disposal of the resulting object.</remarks>
        private static ChromeDriver CreateDriver(BrowserSettings settings)
        {
            ChromeDriverService service = ChromeDriverService.
                CreateDefaultService(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "chromedriver.exe");

            if (!settings.ShowConsole)
            {
                service.HideCommandPromptWindow = true;
            }

            ChromeOptions options = new ChromeOptions();
            // The profile download folder and the DevTools download path both point at
            // Settings.DownloadsFolder, which is the folder the watcher observes.
            options.AddUserProfilePreference("download.default_directory", settings.DownloadsFolder);

            if (!settings.ShowBrowser)
            {
                options.AddArgument("headless");
            }
            
            // Driver output goes to the per-session log file that LogDriverMessages reads back
            // into the host log.
            service.LogPath = settings.LogFilePath;
            service.EnableVerboseLogging = false;
            service.SuppressInitialDiagnosticInformation = false;
            return new ChromeDriver(service, options);
        }

        /// <summary>
        /// Keeps the current session authorized on the Nivo website; the session is
        /// logged out on disposal of this object.
        /// </summary>
        /// <remarks>
        /// The caller is responsible for disposal of this object.
        /// </remarks>
        private sealed class LogoutScope : IDisposable
        {
            private LogoutScope(Session session, ChromeDriver driver, ILog log)
            {
                _log = log;

                _session = session;
                _driver = driver;
            }

            private ILog Log
            {
                get
                {
                    return _log;
                }
            }

            /// <summary>
            /// Authorizes the session's Chrome Driver asynchronously and opens a new scope.
            /// </summary>
            /// <param name="session">A Nivo session to use.</param>
            /// <param name="log">An instance of ILog.</param>
            /// <returns>
            /// A <see cref="Task"/> object that represents the asynchronous operation.
            /// </returns>
            /// <remarks>
            /// The caller is responsible for disposing the scope object returned by
            /// the task.
            /// </remarks>
            public static async Task<LogoutScope> OpenAsync(Session session, ILog log)
            {
                ChromeDriver driver = await session._chromeDriver.Value;

                // The driver navigates to the home page and signs in again each time a scope
                // opens, since the previous scope logged out.
                _ = await AuthorizeAsync(session, log, driver);

                return new LogoutScope(session, driver, log);
            }

            /// <summary>
            /// Authorizes current session on the Nivo website.
            /// </summary>
            /// <param name="session">A current active session.</param>
            /// <param name="log">An instance of ILog.</param>
            /// <param name="driver">An instance of the Chrome driver.</param>
            /// <returns>
            /// A <see cref="Task"/> object that represents the asynchronous operation.
            /// </returns>
            /// <exception cref="NivoConfigurationException">
            /// Session configuration is not sufficient to authenticate on the Nivo website.
            /// </exception>
            private static Task<string> AuthorizeAsync(Session session, ILog log, ChromeDriver driver)
            {
                TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();

                ThreadPool.QueueUserWorkItem(
                    obj =>
                    {
                        try
                        {
                            string nivoHomeUrl = session.NivoPages.GetHome();
                                        
                            log.Debug(
                                $"Authorize called for URL: {nivoHomeUrl}{Environment.NewLine}" +
                                $"User Name: {session.Settings.UserName}",
                                nameof(Session)
                            );
                            
                            session.SetState("Logging in");

                            driver.Navigate().GoToUrl(nivoHomeUrl ?? "");

                            driver.FindElementById("userName").SendKeys(session.Settings.UserName);
                            // The pause lets the typed user name settle before the page script
                            // reads it.
                            Thread.Sleep(400);
                            driver.ExecuteScript("setUserName();");

                            // The scope leaves the driver switched into the content frame. Element
                            // lookups by callers run inside that frame, and LogOut switches back
                            // to the parent frame first.
                            _ = driver.SwitchTo().Frame($"contentWindow");

                            tcs.SetResult("");
                        }
                        catch (Exception ex)
                        {
                            tcs.SetException(new NivoConfigurationException("Unable to authenticate on Nivo website. Please review your configuration.", ex));
                        }
                    }
                );

                return tcs.Task;
            }

            public void Dispose()
            {
                LogOut();

                GC.SuppressFinalize(this);
            }

            private void LogOut()
            {
                _session.SetState("Logging out");
                Log.Debug("Logging out Nivo session.", nameof(Session));
                try
                {
                    // Logout scripts live in the parent document, so the driver leaves the content
                    // frame first.
                    ISearchContext contentFrame = _driver.SwitchTo().ParentFrame();
                    _driver.ExecuteScript("askLogout();");
                    _driver.ExecuteScript("$.magnificPopup.instance.close(); doLogout()");
                }
                catch (Exception ex)
                {
                    Log.Error("Session logout failed.", ex);
                }


                // Completed is sent even when logout fails, so observers receive it after every
                // scope, successful or not.
                _session.SendCompleted();
            }

            /// <summary>
            /// The finalizer also calls LogOut and touches the driver and observers from the
            /// finalizer thread. Dispose suppresses it, so the finalizer runs only for a scope that
            /// was never disposed.
            /// </summary>
            ~LogoutScope()
            {
                LogOut();
            }

            private readonly ChromeDriver _driver;

            private readonly ILog _log;
            private readonly Session _session;
        }

        /// <summary>
        /// Subscribes an IObserver collection to state updates of this instance of the 
        /// Session object.
        /// </summary>
        /// <param name="observer">An IObserver interface.</param>
        /// <returns>A disposable object that removes the observer from the collection.</returns>
        public IDisposable Subscribe(IObserver<StatusMessage> observer)
        {
            _observers.Add(observer);

            return new Subscription(_observers, observer);
        }

        /// <summary>
        /// Passes a StatusMessage to all registered observers.
        /// </summary>
        /// <param name="message">A text status message.</param>
        private void SetState(string message)
        {
            // Observers are called in subscription order on whatever thread raises the state. Some
            // states come from thread-pool threads, for example during login.
            _observers.ForEach((x) => x.OnNext(new StatusMessage(message)));
        }

        /// <summary>
        /// Passes a Completed to all registered observers.
        /// </summary>
        private void SendCompleted()
        {
            _observers.ForEach((x) => x.OnCompleted());
        }

        /// <summary>
        /// Passes an exception to all registered observers.
        /// </summary>
        /// <param name="ex">An exception.</param>
        private void SendError(Exception ex)
        {
            _observers.ForEach((x) => x.OnError(ex));
        }

        /// <summary>
        /// Acquires a reference to an <see cref="IWebElement"/> object and throws an exception with
        /// custom message if the HTML element could not be found.
        /// </summary>
        /// <param name="searchContext">An <see cref="ISearchContext"/> object.</param>
        /// <param name="by">The mechanism by which to find the elements.</param>
        /// <param name="message">Custom message for a <see cref="NivoExecutionException"/> exception.</param>
        /// <returns>A <see cref="IWebElement"/> object listed under specified element(s).</returns>
        /// <exception cref="NivoExecutionException">
        /// The HTML element could not be found at Nivo webiste.
        /// </exception>
        private static IWebElement GetElement(ISearchContext searchContext, By by, string message)
        {
            IWebElement result;
            try
            {
                result = searchContext.FindElement(by);
            }
            catch (Exception ex)
            {
                throw new NivoExecutionException(message, ex);
            }

            if (result == null)
            {
                throw new NivoExecutionException(message);
            }

            return result;
        }


        /// <summary>
        /// A collection of observers.
        /// </summary>
        private readonly List<IObserver<StatusMessage>> _observers = new List<IObserver<StatusMessage>>();

        /// <summary>
        /// A helper object that removes an observer from the list of observers.
        /// </summary>
        private class Subscription : IDisposable
        {
            private readonly List<IObserver<StatusMessage>> _observers;
            private readonly IObserver<StatusMessage> _observer;

            public Subscription(List<IObserver<StatusMessage>> observers, IObserver<StatusMessage> observer)
            {
                _observers = observers;
                _observer = observer;
            }

            public void Dispose()
            {
                _ = _observers.Remove(_observer);

                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// A subscription that is never disposed is removed only when it is finalized. Until
            /// then, the observer keeps receiving messages.
            /// </summary>
            ~Subscription()
            {
                _ = _observers.Remove(_observer);
            }
        }

        private class BrowserSettings
        {
            private readonly string _downloadsFolder;
            private readonly string _logFilePath;
            private readonly bool _showBrowser;
            private readonly bool _showConsole;

            public BrowserSettings(
                string DownloadsFolder, 
                string LogFilePath, 
                bool ShowBrowser, 
                bool ShowConsole)
            {
                _downloadsFolder = DownloadsFolder;
                _logFilePath = LogFilePath;
                _showBrowser = ShowBrowser;
                _showConsole = ShowConsole;
            }

            public string DownloadsFolder => _downloadsFolder;

            public string LogFilePath => _logFilePath;

            public bool ShowBrowser => _showBrowser;

            public bool ShowConsole => _showConsole;
        }
        #endregion

        private readonly INivoPages _nivoPages;
        private readonly SessionSettings _settings;
        private readonly IFileStorage _fileStorage;
        private readonly ILog _log;

        /// <summary>The path to ChromeDriver log file</summary>
        private readonly string _logFilePath;
        private StreamReader _logReader;

        private readonly Lazy<FileSystemWatcher> _fileSystemWatcher;
        private readonly Lazy<Task<ChromeDriver>> _chromeDriver;
        private readonly List<string> _protocols = new List<string>();


        public void Dispose()
        {
            ReleaseResources();
            GC.SuppressFinalize(this);
        }
        ~Session()
        {
            ReleaseResources();
        }
        private void ReleaseResources()
        {
            // The driver is quit only if it was created and its creation did not fault. Reading
            // Result here blocks if creation is still running.
            if(_chromeDriver.IsValueCreated && _chromeDriver.Value.IsFaulted == false)
            {
                ChromeDriver driver = _chromeDriver.Value.Result;
                driver.Quit();
                driver.Dispose();
            }

            if(_fileSystemWatcher.IsValueCreated)
            {
                _fileSystemWatcher.Value.Dispose();
            }

            // Remaining driver output is flushed to the host log before the reader is closed and
            // the temp log file is deleted.
            LogDriverMessages();

            _logReader?.Close();
            FileStorage.DeleteFile(_logFilePath);
        }
    }
}
