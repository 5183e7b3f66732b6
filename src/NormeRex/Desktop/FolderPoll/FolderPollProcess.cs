/*
 * Validates and configures the external folder polling service, and the configuration path goes
 * from the caller's configuration to a snippet, to a file on disk, to a launch of the service. A
 * configurator proxy is created through the proxy factory for each validation or snippet request
 * and is disposed by a using block. Configure checks the configuration type, then has the proxy
 * build an XML snippet and writes it to a generated path. It then launches the service with
 * serialized arguments naming that file and deletes the file once the launch task finishes. Only
 * after a valid result, and if asked to, does it open the application with a second, argument-less
 * launch.
 */
namespace NormeRex.Desktop.FolderPoll {
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.External;
    using NormeRex.PlugIns.Logging;
    using NormeRex.PlugIns.Configuration;
    using global::FolderPoll;

    /// <summary>
    /// Represents a folder polling service configuration and launching process.
    /// </summary>
    public class FolderPollProcess : IConfigurableProcess {
        private readonly IFolderPollLocations locations;
        private readonly IProxyFactory proxyFactory;
        private readonly IPlugInFactory plugInFactory;
        private readonly ILog log;

        /// <summary>
        /// Built from the same locations and log passed to this process, so both work against the
        /// same installation folder.
        /// </summary>
        private readonly FolderPollLauncher launcher;
        private readonly LaunchArgumentsParser argumentsParser = new LaunchArgumentsParser();

        public FolderPollProcess(
            IFolderPollLocations locations,
            IProxyFactory proxyFactory,
            IPlugInFactory plugInFactory,
            ILog log) {

            this.locations = locations ?? throw new ArgumentNullException(nameof(locations));
            this.proxyFactory = proxyFactory ?? throw new ArgumentNullException(nameof(proxyFactory));
            this.plugInFactory = plugInFactory ?? throw new ArgumentNullException(nameof(plugInFactory));
            this.log = log ?? throw new ArgumentNullException(nameof(log));
            this.launcher = new FolderPollLauncher(locations, log);
        }

        private IFolderPollLocations Locations => this.locations;
        private IProxyFactory ProxyFactory => this.proxyFactory;
        private IPlugInFactory PlugInFactory => this.plugInFactory;
        private ILog Log => this.log;
        private LaunchArgumentsParser ArgumentsOperations => this.argumentsParser;
        private FolderPollLauncher Launcher => this.launcher;

        public Response ValidateCompatibility() {
            this.Log.Debug("FolderPollProcess.ValidateCompatibility", null);

            if (!Directory.Exists(this.Locations.InstallationFolder)) {
                return FolderPollErrorResponses.NotInstalledResponse;
            }

            // The proxy stays alive until the launch check below completes, because the using
            // block encloses both steps.
            using (var proxy = this.CreateConfiguratorProxy()) {
                var plugInResponse = proxy.Instance.ValidatePlugIn();

                if (!plugInResponse.IsValid) {
                    return plugInResponse;
                }

                // If this works we have the correct FP version, the initial one
                var arguments = this.CreateLaunchArguments(null, false);
                // The launch is awaited synchronously through GetResult because this method is
                // synchronous; the arguments carry no snippet and request no service start.
                var launchResponse = this.Launcher.LaunchFolderPollAsync(arguments).GetAwaiter().GetResult();

                this.Log.Debug($"Validated FP version: {launchResponse}", null);

                // Any invalid launch result is reported as blocked access, and the launcher's own
                // response detail is dropped.
                return launchResponse.IsValid ? Response.Valid : FolderPollErrorResponses.AccessBlockedResponse;
            }
        }

        /// <summary>
        /// Initializes a isolated AppDomain with configurator assembly loading logic and instantiates
        /// a proxy for it where calling methods will be forwarded to that isolated AppDomain.
        ///
        /// This method must instantiate a compatible proxy for all and any possible versions of the
        /// folder polling service, in this case the initial one.
        /// </summary>
        private IProxy<ConfiguratorProxy> CreateConfiguratorProxy() {
            return this.ProxyFactory.CreateEmpty<ConfiguratorProxy>(
                nameof(ConfiguratorProxy),
                this.Locations,
                this.PlugInFactory,
                this.Log);
        }

        public async Task<Response> Configure(IProcessConfiguration configuration, bool shouldOpenApplication) {
            var folderPollConfiguration = configuration as FolderPollConfiguration;

            // A null configuration or any other IProcessConfiguration type fails the cast and is
            // reported as an invalid version.
            if (folderPollConfiguration == null) {
                return FolderPollErrorResponses.InvalidVersionResponse;
            }

            var result = await this.ConfigureFolderPoll(folderPollConfiguration, shouldOpenApplication);

            this.Log.Debug($"ConfigureFolderPoll result: {result}", null);

            // Opening the application is a separate launch made only after configuration
            // succeeded.
            if (result.IsValid && shouldOpenApplication) {
                this.Launcher.LaunchFolderPoll();
            }

            return result;
        }

        private async Task<Response> ConfigureFolderPoll(FolderPollConfiguration configuration, bool shouldOpenApplication) {
            var snippet = this.CreateConfigurationSnippet(configuration);

            // The proxy returns null whenever snippet creation throws, so every such failure ends
            // here as an invalid version.
            if (string.IsNullOrEmpty(snippet)) {
                return FolderPollErrorResponses.InvalidVersionResponse;
            }

            // Declared outside the try so the finally block can reach it; it stays null if writing
            // the file throws.
            string snippetPath = null;

            try {
                snippetPath = this.WriteSnippetFile(snippet);

                // StartService is the inverse of shouldOpenApplication; for example, false yields
                // StartService true, so the service is started when the application will not be
                // opened.
                var arguments = this.CreateLaunchArguments(snippetPath, !shouldOpenApplication);
                var result = await this.Launcher.LaunchFolderPollAsync(arguments);

                return result;
            }
            finally {
                // Runs only after the awaited launch finishes, so the launched service has had its
                // run with the file before it is removed.
                this.DeleteFile(snippetPath);
            }
        }

        private void DeleteFile(string path) {
            // File.Exists returns false for a null path, so a snippet that was never written is
            // skipped without error.
            if (File.Exists(path)) {
                File.Delete(path);
            }
        }

        private string CreateConfigurationSnippet(FolderPollConfiguration configuration) {
            // It's ok to return empty because it is treated as an invalid configuration
            using (var proxy = this.CreateConfiguratorProxy()) {
                return proxy.Instance.CreateConfigurationSnippet(configuration);
            }
        }

        private string WriteSnippetFile(string snippet) {
            var path = Paths.Generate(".xml", null);

            File.WriteAllText(path, snippet);

            this.Log.Debug("Configuration snippet file created at " + path + ".", null);

            return path;
        }

        private string CreateLaunchArguments(string snippetPath, bool startService) {
            // NoAppWin is set on every launch made with these arguments, validation and
            // configuration alike.
            var options = new LaunchOptions() {
                SnippetPath = snippetPath,
                NoAppWin = true,
                StartService = startService
            };

            return this.ArgumentsOperations.Serialize(options);
        }
    }
}
