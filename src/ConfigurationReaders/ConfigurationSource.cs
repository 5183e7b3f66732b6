/*
 * Holds the read-only configuration gateway, the registry settings and the logs access together as
 * one ISecurityConfigurationSource. The constructor rejects null for each of the three, so none of
 * the getters ever returns null.
 */
using System;
using NormeRex.Desktop.Security;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Files;

namespace ConfigurationReaders
{
	internal class ConfigurationSource : ISecurityConfigurationSource
	{
		private readonly IConfigurationReadonlyGateway gateway;
		private readonly IRegistrySettings registrySettings;
		private readonly ILogsAccess logsAccess;

		/// <summary>
		///     Initializes a new instance of the <see cref="ConfigurationSource" /> class.
		/// </summary>
		/// <param name="gateway">The gateway used to access the configuration.</param>
		public ConfigurationSource(IConfigurationReadonlyGateway gateway, IRegistrySettings registrySettings, ILogsAccess logsAccess)
		{
			if (gateway == null)
				throw new ArgumentNullException(nameof(gateway));

            this.gateway = gateway;
            this.registrySettings = registrySettings ?? throw new ArgumentNullException(nameof(registrySettings));
			this.logsAccess = logsAccess ?? throw new ArgumentNullException(nameof(logsAccess));
		}

		/// <summary>
		/// The getters return the constructor arguments unchanged; the object only passes them on.
		/// </summary>
		public IConfigurationReadonlyGateway Gateway { get { return this.gateway; } }

		public IRegistrySettings RegistrySettings { get { return this.registrySettings; } }

		public ILogsAccess LogsAccess { get { return this.logsAccess; } }
	}
}
