using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Security;
using NormeRex.PlugIns.IO;
using NormeRex.Desktop.Notifications;
using NormeRex.Desktop.MessageBox;
using NormeRex.Desktop.Logging;
using NormeRex.Desktop.Threading;
using NormeRex.Desktop.Configuration;
using NormeRex.Desktop.IO;
using NormeRex.Impersonation;
using NormeRex.Desktop.Impersonation;
using NormeRex.Factory;
using AppMetadata;

namespace NormeRex.Security
{
	/// <summary>
	/// Serves the default .NET container
	/// </summary>
	public class Container : DependencyContainer
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Container"/> class
		/// </summary>
		public Container()
		{
			// Logging is registered first so later services can depend on ILog.
			RegisterSingleton<ILog, Log>();
			RegisterSingleton<ILoggerConfiguration, Log4NetConfiguration>();
			RegisterSingleton<ILogInitializer, LogInitializer>();

			// Settings are kept in the registry.
			RegisterSingleton<IPrimitiveStorage, RegistryStorage>();
			RegisterSingleton<INormeRexDesktopLocations, MADLocations>();

			RegisterSingleton<IFileSystem, DiskFileSystem>();
			RegisterSingleton<IFileStorage, FileStorage>();
			RegisterSingleton<ISandboxBuilder, SandboxBuilder>();
			RegisterFactory<ISandbox>((dc) => {
				// Runs on each resolution, so later changes to SandboxTemplatePath affect new
				// sandboxes only.
				return dc.Resolve<ISandboxBuilder>().Build(SandboxSettings.SandboxTemplatePath);
			});
			RegisterSingleton<IFileCompression, FileCompression>();

			// Providers
			RegisterSingleton<IPlugInFactory, NormeRex.Factory.PlugInFactory>();

			RegisterSingleton<IImpersonation, NativeImpersonation>();
			RegisterSingleton<IProtectedFileOperations, ImpersonatedFileOperations>();

			RegisterSingleton<IDispatcher, Dispatcher>();

			RegisterSingleton<INotificationService, PopupNotification>();
			RegisterSingleton<IMessageBoxManager, MessageBoxManager>();

			// Registered as a singleton so the context factory below reuses one factory instance.
			RegisterSingleton<ApplicationContextFactory>();
			// Created through the registered factory singleton, with one context per container
			// hierarchy instead of one per resolution.
			RegisterFactory<IApplicationContext, ApplicationContextFactory>((factory) => factory.Create(), NormeRex.PlugIns.FactoryLifetimes.Hierarchy);
		}
	}

	/// <summary>
	/// Elevated container well only do the thing necessary to support elevated datamanager processing
	/// </summary>
	public class ElevatedContainer : Container
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ElevatedContainer"/> class
		/// </summary>
		public ElevatedContainer() : base()
		{
			// Added after all base registrations, making every feature check return true in
			// elevated processes.
			RegisterInstance((IsFeatureEnabledDelegate)(() => true));
		}
	}
}
