using System;
using System.Collections.Generic;

// ReSharper disable InconsistentNaming

namespace NormeRex.Desktop.Licensing
{

    /// <summary>
    /// Configuration interface for the client licensing process, read by the <see cref="ClientLicensing" /> instance when
    /// initializing.
    /// </summary>
    public interface IClientLicensingConfiguration
    {

        /// <summary>
        /// Gets the Application ID given to you in CryptoManager's My Applications section.
        /// </summary>
        Guid ApplicationId { get; }

        /// <summary>
        /// Gets the name of the application as you want it to appear throughout user interface elements.
        /// </summary>
        string ApplicationName { get; }

        /// <summary>
        /// Gets the current version of your application.
        /// </summary>
        Version ApplicationVersion { get; }

        /// <summary>
        /// Gets a collection of features that may or may not be licensed based upon a given license.
        /// </summary>
        IEnumerable<string> Features { get; }

        /// <summary>
        /// Gets whether internet access is strictly disallowed and communication to the LogicNP licensing service is not allowed.
        /// </summary>
        bool? DisableInternetAccess { get; }

        /// <summary>
        /// Gets whether a license can be activated based upon a serial number or not.
        /// </summary>
        bool IsSerialActivationAllowed { get; }

        /// <summary>
        /// Gets whether a license can be activated based upon an unlock code or not.
        /// </summary>
        bool IsSubscriptionActivationAllowed { get; }

        /// <summary>
        /// Gets whether a license that is activated will only run for the currently logged in user or all users on the machine.
        /// </summary>
        bool CurrentUserRunOnly { get; }

        /// <summary>
        /// Gets an email or other contact information that might be useful in case the user is having problems with activation.
        /// </summary>
        string SupportEmail { get; }

        /// <summary>
        /// Gets the licensing service host.
        /// <remarks>Only for enterprise users that have owned and hosted instances of the licensing service available publicly.</remarks>
        /// </summary>
        string LicensingServiceHost { get; }

        /// <summary>
        /// Gets the licensing website path.
        /// <remarks>Only for enterprise users that have developed and hosted their own custom licensing website, which gets called by the licensing service.</remarks>
        /// </summary>
        string LicensingWebsitePath { get; }

        /// <summary>
        /// Gets the licensing service path.
        /// <remarks>Only for enterprise users that have owned and hosted instances of the licensing service available publicly.</remarks>
        /// </summary>
        string LicensingServicePath { get; }

        /// <summary>
        /// Gets your application's global validation key.
        /// <remarks>This is mainly used when your client application needs to communicate directly with your servers.
        /// <para>You should always access this key through obfuscation to avoid prying eyes from decompiling and re-engineering your application.</para>
        /// </remarks>
        /// </summary>
        string LicensingValidationKey { get; }

        /// <summary>
        /// Gets your application's release date.
        /// </summary>
        DateTime? ReleaseDate { get; }

    }
}
