/*
 * Copies report protection settings from the registry. The enabled flag and the Word elements-only
 * flag are copied as they are, and the Excel protection password is also copied.
 */
using NormeRex.Desktop.Security;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Files;
using System;

namespace ConfigurationReaders
{
	internal class ReportProtectionReader : IConfigurationReader
	{
		private readonly IRegistrySettings registry;

		public ReportProtectionReader(IRegistrySettings registry)
		{
			this.registry = registry ?? throw new ArgumentNullException(nameof(registry));
		}

		private IRegistrySettings Registry { get { return registry; } }

		public void Read(SecurityConfiguration configuration)
		{
			configuration.ReportProtection.Enabled = Registry.UseReportProtection;
			// When Str.E is true for the registry password, string.Empty is stored instead of that
			// value.
			configuration.ReportProtection.Password = Str.E(Registry.ExcelProtectionPassword) ? string.Empty : Registry.ExcelProtectionPassword;
			configuration.ReportProtection.WordProtectReportElementsOnly = Registry.WordProtectReportElementsOnly;
		}
	}
}
