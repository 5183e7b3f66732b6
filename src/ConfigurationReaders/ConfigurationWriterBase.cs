/*
 * Base for the configuration writers: ReadConfiguration stores the given configuration, rejecting
 * null, then calls the subclass's WriteSettings, which reads it through Configuration and can load
 * defaults from the EmbeddedConfigurationGateway.
 */
using System;
using NormeRex.Desktop.Security;
using NormeRex.Security.Files;

namespace ConfigurationReaders
{
  internal abstract class ConfigurationWriterBase : ISecurityConfigurationReader
  {
    protected ConfigurationWriterBase()
    {
    }

    protected SecurityConfiguration Configuration { get; private set; }
    
    protected EmbeddedConfigurationGateway EmbeddedConfigurationGateway { get; } = new EmbeddedConfigurationGateway();

    public void ReadConfiguration(SecurityConfiguration configuration)
    {
      // Configuration must be set before WriteSettings runs, because subclasses read it there.
      Configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
      WriteSettings();
    }

    protected abstract void WriteSettings();
  }
}
