/*
 * Exports the security configuration into a sandbox folder built by the sandbox builder. Export
 * copies the protected folder's files when that folder exists. After that it always writes the
 * current registry settings, as a registry configuration file, through a files gateway pointed at
 * the sandbox. The export therefore holds registry settings even when there is no protected
 * folder.
 */
using System;
using Helpers;
using NormeRex.Data;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Files
{
	/// <summary>
	/// Utility class in charge of exporting the security configuration to a specific location.
	/// </summary>
	public class ConfigurationExporter
	{
		private readonly IProtectedFolder protectedFolder;
		private readonly IRegistrySettings registry;
		private readonly ISandboxBuilder sandboxBuilder;
		private readonly ILog log;

		public ConfigurationExporter(IProtectedFolder protectedFolder, IRegistrySettings registry, ISandboxBuilder sandboxBuilder, ILog log)
		{
			this.protectedFolder = protectedFolder ?? throw new ArgumentNullException(nameof(protectedFolder));
			this.registry = registry ?? throw new ArgumentNullException(nameof(registry));
			this.sandboxBuilder = sandboxBuilder ?? throw new ArgumentNullException(nameof(sandboxBuilder));
			this.log = log ?? throw new ArgumentNullException(nameof(log));
		}

		private IProtectedFolder ProtectedFolder { get { return this.protectedFolder; } }
		private IRegistrySettings Registry { get { return this.registry; } }
		private IFolder ManagerFolder { get { return this.ProtectedFolder.Folder; } }
		private ISandboxBuilder SandboxBuilder { get { return this.sandboxBuilder; } }
		private ILog Log { get { return this.log; } }

		/// <summary>
		/// has configuration folder.
		/// </summary>
		public bool HasConfigurationFolder { get { return this.ProtectedFolder.Exists(); } }

		/// <summary>
		/// Exports all configuration files and data to the export folder.
		/// Does not compress any files.
		/// </summary>
		public ISandbox Export()
		{
			// The caller gets this sandbox back and can use it for any later handling.
			var sandbox = this.SandboxBuilder.Build(TextHolder.Text);

			if (this.ProtectedFolder.Exists())
				this.ProtectedFolder.CopyFiles(this.ManagerFolder, sandbox);

			this.WriteRegistrySettings(sandbox);

			return sandbox;
		}

		private void WriteRegistrySettings(IFolder exportingFolder)
		{
			// Starts from an empty configuration model and wraps it in RegistryConfiguration.
			// CopyTo then fills that model from the live registry settings.
			var configuration = new configuration();
			var exportableRegistry = new RegistryConfiguration(configuration, this.Log);
			this.Registry.CopyTo(exportableRegistry);

			// The type is fully qualified because, inside this class, ProtectedFolder means the
			// property. Wrapping the sandbox as a protected folder makes the gateway use the same
			// Registry.config path it reads from.
			var gateway = new ConfigurationFilesGateway(NormeRex.PlugIns.IO.ProtectedFolder.Create(exportingFolder), this.Log);
			gateway.WriteRegistryConfiguration(configuration);
		}
	}
}
