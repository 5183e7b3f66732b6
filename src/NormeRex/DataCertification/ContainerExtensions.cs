/*
 * Registers the certification types with the dependency container and returns the same container
 * so calls can be chained.
 */
using App.Certification;
using NormeRex.DataCertification.Gateways;
using NormeRex.PlugIns;

namespace NormeRex.DataCertification
{
    /// <summary>
    /// The dependency injection container extensions.
    /// </summary>
    public static class ContainerExtensions
    {
        /// <summary>
        /// Registers DataCertification objects.
        /// </summary>
        /// <param name="container">The dependency injection container.</param>
        public static IDependencyContainer RegisterCertificationTypes(this IDependencyContainer container)
        {
            container.RegisterSingleton<CertifiedFileReader2>();
            container.RegisterSingleton<X509CertificateKeys>();
            // The three strategies share one interface and are told apart by the name of their
            // CertificationMethod member, such as "HashSha256". Renaming an enum member therefore
            // changes the key its strategy is registered under.
            container.RegisterSingleton<ICertificationStrategy, DigitalSignatureCertifier>(
                CertificationMethod.DigitalSignature.ToString());
            container.RegisterSingleton<ICertificationStrategy, Sha256Certifier>(
                CertificationMethod.HashSha256.ToString());
            container.RegisterSingleton<ICertificationStrategy, HashSha256SignatureCertifier>(
                CertificationMethod.HashSha256WithDigitalSignature.ToString());
            container.RegisterSingleton<CertificationMethodResolver>();
            container.RegisterSingleton<IFileGateway, FileGateway>();
            container.RegisterSingleton<IXmlGateway, CertificateXmlGateway>();
            container.RegisterSingleton<IRegistryGateway, RegistryConfigGateway>();
            container.RegisterSingleton<IValidator, CertificateValidator>();
            // CertificateGenerator and its base resolve IXmlGateway, CertifiedFileReader2,
            // CertificationMethodResolver, IFileGateway, IRegistryGateway and X509CertificateKeys.
            // All of these are registered above.
            container.RegisterSingleton<IGenerator, CertificateGenerator>();
            return container;
        }
    }
}
