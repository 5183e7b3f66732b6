using NormeRex.ContextSensitiveHelper;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Logging;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Security;

namespace App
{
   internal static class DesktopServiceRegistration
   {
		/// <summary>
		/// Registers logging as singletons so every resolver shares one log and one configuration.
		/// </summary>
		public static IDependencyContainer RegisterLogging( this IDependencyContainer container )
		{
			container.RegisterSingleton<ILog, Log>();
			container.RegisterSingleton<ILoggerConfiguration, Log4NetConfiguration>();
			container.RegisterSingleton<ILogInitializer, LogInitializer>();
			return container;
		}

		/// <summary>
		/// Context help for the program starting on this container: the topics are shown from the installation
		/// folder's Help file.
		/// </summary>
		public static IDependencyContainer RegisterContextHelp( this IDependencyContainer container )
		{
			HelpContext.Instance.InjectContext( HelpContext.FromFile( System.IO.Path.Combine( NormeRex.Common.NormeRexDesktopVariables.InstallationFolder, "Help", "NormeRex Desktop User's Guide.chm" ) ) );
			container.RegisterSingleton<IContextHelpFactory, FileHelpFactory>();
			// Each resolve of IContextHelp asks the shared factory for a new instance, so the
			// factory must be registered first.
			container.RegisterFactory<IContextHelp>( c => c.Resolve<IContextHelpFactory>().Create() );
			return container;
		}

		private static bool AutoRegisterNotAllowed( this IDependencyContainer container )
		{
			// Returns true when the licence has the DataCertStandalone feature; the licence
			// features service must be registered before this runs.
			return container.Resolve<ILicenseFeatures>().HasFeature(Features.DataCertStandalone);
		}

		/// <summary>
		/// The desktop's security services that the programs resolve from the container: the
		/// application context (its licence flag is the Enhanced Security feature, read when the
		/// context is made) and the security client, shared by the whole process.
		/// </summary>
		public static IDependencyContainer RegisterDesktopServices( this IDependencyContainer container )
		{
			container.RegisterInstance<IsFeatureEnabledDelegate>( () => container.Resolve<ILicenseFeatures>().HasFeature(Features.EnhancedSecurity) );
			container.RegisterSingleton<ApplicationContextFactory>();
			container.RegisterFactory<IApplicationContext, ApplicationContextFactory>( factory => factory.Create(), FactoryLifetimes.Hierarchy );
			container.RegisterSingleton<ISecurityManagerClient, SecurityManagerClient>();
			// The client's parts the signatures operator and the import manager take (nothing registered them).
			container.RegisterSingleton<IAuthorizedOperations, ISecurityManagerClient>();
			container.RegisterSingleton<ISignaturesSettings, ISecurityManagerClient>();
			container.RegisterSingleton<IAuthenticatedAccount, ISecurityManagerClient>();
			return container;
		}

	}
}
