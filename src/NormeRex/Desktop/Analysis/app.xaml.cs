/*
 * Runs the WPF application's startup and shutdown around a dependency container. The constructor
 * registers the PDF and grid licenses, builds the container, starts logging and registers a splash
 * screen, timing each phase with a shared metric collector. On startup it shows the splash, parses
 * the command-line arguments into launch parameters and registers them. It then loads the package
 * and decides from the returned choice whether to keep running. The unhandled UI exception handler
 * swallows some known exceptions and shows an error popup for the rest. On exit it saves the
 * performance report and disposes the package, the data hub and the container, in that order.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using ImportWizard;
using NormeRex.Assets;
using NormeRex.CommandLine.Desktop;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Performance;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using Patagames.Pdf.Net;
using Syncfusion.Licensing;
using Application = System.Windows.Application;

namespace NormeRex.Desktop.Analysis
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		private readonly NormeRexAnalysisContainer _container;
		private readonly ILog _log;
		private readonly IDisposable _totalLoadTimer;
		private readonly PerformanceMetricCollector _startupMetricCollector;

		/// <summary>
		/// The order matters. Licenses are registered before the container exists, and the
		/// container must exist before the log or splash factory can be resolved. The "Load" timer
		/// stays open until startup finishes in App_OnStartup.
		/// </summary>
		public App()
		{
			_startupMetricCollector = new PerformanceMetricCollector();
			_totalLoadTimer = _startupMetricCollector.Start("Load");
			var untilSplashTimer = _startupMetricCollector.Start("UntilSplash");
			StartupInitialization();
			using (_startupMetricCollector.Start("InitContainer"))
			{
				_container = new NormeRexAnalysisContainer();
			}
			// Resolved once and kept, while the other services below are resolved from the
			// container on every property access.
			_log = Container.Resolve<ILog>();
			InitializeLogging();
			untilSplashTimer.Dispose();
			var notificationScreen = CreateSplashScreenViewModel();
			// Registering the instance lets the SplashScreen property resolve this same screen
			// later in App_OnStartup.
			Container.RegisterInstance(notificationScreen);
		}

		private NormeRexAnalysisContainer Container
		{
			get { return _container; }
		}

		private INotificationService PopupNotificationService
		{
			get { return Container.Resolve<INotificationService>(); }
		}

		private CrashReporter LaunchErrorMessages
		{
			get { return Container.Resolve<CrashReporter>(); }
		}

		private PerformanceReporter PerformanceReport
		{
			get { return Container.Resolve<PerformanceReporter>(); }
		}

		private ILogInitializer LogInitializer
		{
			get { return Container.Resolve<ILogInitializer>(); }
		}

		private ILog Log
		{
			get { return _log; }
		}

		private INotificationScreenFactory NotificationScreenFactory
		{
			get { return Container.Resolve<INotificationScreenFactory>(); }
		}

		private INotificationScreen SplashScreen
		{
			get { return Container.Resolve<INotificationScreen>(); }
		}

		private IRecentItems RecentItems
		{
			get { return Container.Resolve<IRecentItems>(); }
		}

		private INotificationScreen CreateSplashScreenViewModel()
		{
			var loader = new ResourceLoader(Assembly.GetExecutingAssembly(), "Assets/Images", "Fonts", "Cursors");
			var splashImage = loader.GetImageStream("SplashScreen", ".png");

			return NotificationScreenFactory.Create(splashImage);
		}

		private void InitializeLogging()
		{
			LogInitializer.Init("MAA");

			Log.Debug("*************************************************************************************************************", LastExceptionHolder.LastException);
			Log.Debug(ConfigurationLogBuilder.Build(), LastExceptionHolder.LastException);
			Log.Debug("*************************************************************************************************************", LastExceptionHolder.LastException);
		}

		private static void StartupInitialization()
		{
			// Runs as a static step before the container is built.
			PdfCommon.Initialize("YOUR_PDFIUM_LICENSE_KEY", StringHolder.Value);

			SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
		}

		private async void App_OnStartup(object sender, StartupEventArgs e)
		{
			await SplashScreen.Show();

			var paramsBuilder = Container.Resolve<AnalysisArgumentsOperations>();
			var analysisParameters = paramsBuilder.Parse(e.Args);

			Container.RegisterInstance(analysisParameters);

			// When the launch arguments ask to ignore recent-item updates, the recent-items list
			// is made read-only for the whole session.
			RecentItems.IsReadOnly = analysisParameters.IgnoreMruUpdates;

			InitializePerformanceReporting(analysisParameters);

			PerformanceReport.SetLaunchArguments(analysisParameters);

			// The splash closes and the total load timer stops whether loading succeeded or
			// crashed.
			var result = await ReportInitializer();

			SplashScreen.Close();

			_totalLoadTimer?.Dispose();

			// Third keeps the application running. Second shuts down with exit code 0, and any
			// other choice shuts down with -1. A crash during loading is turned into Second by
			// ReportInitializer, so it also exits with 0.
			if (result != SetoutChoice.Third)
			{
				Shutdown(result == SetoutChoice.Second ? 0 : -1);
			}
		}

		/// <summary>
		/// Without a report path nothing is registered, and the startup collector's timings are not
		/// handed to the container.
		/// </summary>
		private void InitializePerformanceReporting(AnalysisLaunchParameters analysisParameters)
		{
			if (string.IsNullOrEmpty(analysisParameters.PerformanceReportFilePath))
			{
				return;
			}

			Container.RegisterInstance(typeof(PerformanceMetricCollector), _startupMetricCollector);
			PerformanceReport.SetReportPath(analysisParameters.PerformanceReportFilePath);
		}

		private async Task<SetoutChoice> ReportInitializer()
		{
			try
			{
				var launchState = await Container.Resolve<PackageLauncher>().LoadAsync();

				return launchState;
			}
			catch (Exception ex)
			{
				LaunchErrorMessages.ReportCrash(ex);
			}

			// Reached only after a caught exception has been passed to the crash reporter.
			return SetoutChoice.Second;
		}

		private void App_OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
		{
			// Exceptions recognised by this cast return without setting Handled, so they are not
			// marked handled here.
			if (global::App.PackageSignatures.AuthenticationServiceCallExceptionCast.As(e.Exception) != null)
			{
				return;
			}

			var syncfusionBug = e.Exception as InvalidOperationException;
			if (syncfusionBug != null)
			{
				// Only an InvalidOperationException whose message contains "VisualTreeChanged" is
				// logged as an error and marked handled without a popup. Other
				// InvalidOperationExceptions fall through to the critical-error path.
				if (syncfusionBug.Message.Contains("VisualTreeChanged"))
				{
					Log.Error("Syncfusion error occurred. Reason yet unknown.", e.Exception);
					e.Handled = true;
					return;
				}
			}

			PopupNotificationService.Show(
				"Critical error occurred in the application. Please contact support for more detail.",
				"Critical Error",
				NotificationType.Error,
				NotificationOptionsHolder.DefaultNotificationOptions);

			Log.Fatal("Critical exception occurred in UI thread.", e.Exception);

			// Marking the exception handled keeps the dispatcher from ending the application after
			// the popup and the fatal log entry.
			e.Handled = true;
		}

		/// <summary>
		/// The report is saved before the container is torn down, because PerformanceReport
		/// resolves it from the container.
		/// </summary>
		private void App_Exit(object sender, ExitEventArgs e)
		{
			PerformanceReport.SaveReport();
			CleanUpContainer();
		}

		/// <summary>
		/// The package and data hub are disposed explicitly, and only if registered, before the
		/// container itself is disposed.
		/// </summary>
		private void CleanUpContainer()
		{
			if (Container.IsRegistered<NormeRex.Desktop.Analysis.Package.PackageContent>())
			{
				Container.Resolve<NormeRex.Desktop.Analysis.Package.PackageContent>().Dispose();
			}

			if (Container.IsRegistered<AssayProtocolDataHub>())
			{
				Container.Resolve<AssayProtocolDataHub>().Dispose();
			}

			Container?.Dispose();
		}
	}
}
