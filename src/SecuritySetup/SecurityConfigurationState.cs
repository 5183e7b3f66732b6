/*
 * Holds the configuration the wizard is building, plus the Current and Imported configurations it
 * can be filled from. Callers set Current and Imported, then apply a source by wizard step. Middle
 * picks Current and Final picks Imported. Initial, where it is accepted, picks library defaults.
 * Each Apply method copies from the chosen source into the one Configuration object, which starts
 * with Enable set to true, so a later apply overwrites the parts an earlier one wrote.
 */
using System;

using NormeRex.Desktop.Security;
using NormeRex.Desktop.Security.Configuration;
using NormeRex.Security.Data.Models;

//// ReSharper disable once CheckNamespace
namespace SecuritySetup
{
    internal class SecurityConfigurationState
    {
        private bool isReviewEnabled = false;

        public SecurityConfigurationState()
        {
        }

        public SecurityConfiguration Configuration { get; } = new() { Enable = true };

        public WizardStep ConfigurationSource { get; private set; } = WizardStep.Middle;

        public WizardStep LogsSource { get; private set; } = WizardStep.Middle;
        public bool IsReviewEnabled { get => this.isReviewEnabled; set => this.isReviewEnabled = value; }

        public SecurityConfiguration? Current { get; set; }

        public SecurityConfiguration? Imported { get; set; }

        /// <summary>
        /// ConfigurationSource is recorded before the lookup. It therefore changes even when the
        /// method then throws because Current or Imported is still null.
        /// </summary>
        public void ApplyConfigurationSource(WizardStep configurationSource)
        {
            this.ConfigurationSource = configurationSource;
            var sourceConfiguration = this.GetConfiguration(configurationSource) ?? throw new ArgumentException($"The {configurationSource} configuration is not initialized.");

            sourceConfiguration.CopyTo(this.Configuration);
        }

        /// <summary>
        /// Initial is not accepted as a whole-configuration source and throws
        /// NotSupportedException. A null Current or Imported passes through the ! operator and
        /// turns into the caller's ArgumentException.
        /// </summary>
        private SecurityConfiguration GetConfiguration(WizardStep configurationSource)
            => configurationSource switch
            {
                WizardStep.Middle => this.Current!,
                WizardStep.Final => this.Imported!,
                _ => throw new NotSupportedException($"The {configurationSource} configuration is not supported."),
            };

        public void ApplyAuthenticationOptions(WizardStep configurationSource)
        {
            var sourceOptions = this.GetAuthenticationOptions(configurationSource) ?? throw new ArgumentException($"The {configurationSource} authentication options source is not initialized.");

            sourceOptions.CopyTo(this.Configuration.Options);
        }

        public void ApplyLogsSource(WizardStep configurationSource)
        {
            this.LogsSource = configurationSource;
            var sourceLogs = this.GetLogs(configurationSource) ?? throw new ArgumentException($"The {configurationSource} logs source is not initialized.");

            sourceLogs.CopyTo(this.Configuration.Logs);
        }

        /// <summary>
        /// Unlike the whole configuration, a missing Current or Imported yields new
        /// default-constructed options here. So for these three steps, ApplyAuthenticationOptions
        /// never reaches its null check.
        /// </summary>
        private AuthenticationOptions GetAuthenticationOptions(WizardStep configurationSource)
            => configurationSource switch
            {
                WizardStep.Middle => this.Current?.Options ?? new AuthenticationOptions(),
                WizardStep.Final => this.Imported?.Options ?? new AuthenticationOptions(),
                WizardStep.Initial => AuthenticationOptions.Default,
                _ => throw new NotSupportedException($"The {configurationSource} authentication options source is not supported."),
            };

        private Logs GetLogs(WizardStep configurationSource)
            => configurationSource switch
            {
                WizardStep.Middle => this.Current?.Logs ?? new Logs(),
                WizardStep.Final => this.Imported?.Logs ?? new Logs(),
                WizardStep.Initial => Logs.Default,
                _ => throw new NotSupportedException($"The {configurationSource} logs source is not supported."),
            };

        /// <summary>
        /// True when either Imported or Current has logs. A null configuration counts as having
        /// none.
        /// </summary>
        public bool HasAnyLogs()
            => this.Imported?.Logs.HasLogs() == true || this.Current?.Logs.HasLogs() == true;

        public bool LogsToSecondaryMethod()
            => this.Configuration.Logs.Method == LoggingMethod.Xml;
    }
}
