/*
 * Base provider that builds an ISecurityConfigurationSource. Create pairs a files gateway and a
 * LogsAccess, both over the same protected folder and log, with the registry settings the subclass
 * supplies through Registry. Each call to Create builds new gateway and logs access objects.
 */
using System;
using ConfigurationReaders;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Security.Files
{
    /// <summary>
    ///     Provides responsibility for correctly creating the different configuration source items.
    /// </summary>
    public abstract class ConfigurationSourceProvider : ISecurityConfigurationSourceProvider
	{
		private readonly IProtectedFolder protectedFolder;
		private readonly ILog log;

		protected ConfigurationSourceProvider(IProtectedFolder protectedFolder, ILog log)
		{
			// Both values are checked here, so subclasses can use ProtectedFolder and Log from
			// their own constructors.
			this.protectedFolder = protectedFolder ?? throw new ArgumentNullException(nameof(protectedFolder));
			this.log = log ?? throw new ArgumentNullException(nameof(log));
		}

		protected IProtectedFolder ProtectedFolder { get { return this.protectedFolder; } }

		protected ILog Log { get { return this.log; } }

		public ISecurityConfigurationSource Create()
		{
			var gateway = new ConfigurationFilesGateway(this.ProtectedFolder, this.Log);

			var logsAccess = new LogsAccess(this.ProtectedFolder, this.Log);

			// Registry is read when Create runs, so a subclass must have it ready before then.
			return new ConfigurationSource(gateway, this.Registry, logsAccess);
		}

		/// <summary>
		/// The system provider returns the injected registry settings; the backup provider returns
		/// settings loaded from file.
		/// </summary>
		protected abstract IRegistrySettings Registry { get; }
	}
}
