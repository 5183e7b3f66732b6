/*
 * Turns a "/disable" command-line switch into a disabled security configuration and passes it to
 * the injected Configurator; other arguments are ignored.
 */
using System;
using System.Linq;

using NormeRex.Desktop.Security;
using NormeRex.Desktop.Security.Configuration;
using NormeRex.Security.Data.Helpers;

//// ReSharper disable once CheckNamespace
namespace SecuritySetup
{
    internal class CommandLineConfigurator
    {
        private readonly Configurator configurator;

        public CommandLineConfigurator(Configurator configurator)
        {
            this.configurator = configurator ?? throw new ArgumentNullException(nameof(configurator));
        }

        private Configurator Configurator => this.configurator;

        /// <summary>
        /// Nothing is configured unless at least one argument matches "/disable" by Str.Cmpi.
        /// Repeats of the switch still apply the disabled configuration only once.
        /// </summary>
        public void DisableIfRequested(string[] args)
        {
            if (!args.Any(arg => Str.Cmpi(arg, "/disable")))
            {
                return;
            }

            var configuration = new SecurityConfiguration { Enable = false };
            this.Configurator.Configure(configuration);
        }
    }
}
