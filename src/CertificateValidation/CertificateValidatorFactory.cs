/*
 * Maps a certificate's certification method to one validator instance. Before every lookup, it
 * registers the three validator classes as singletons in the shared container if they are absent.
 * The first call therefore does the registration, and later calls get the same instances back. Any
 * method other than the three handled ones throws, and TryValidateFile catches and logs that.
 */
namespace CertificateValidation;
using System;

using global::NormeRex.PlugIns;
using global::NormeRex.PlugIns.Interfaces;

internal class CertificateValidatorFactory
{
    private readonly IDependencyContainer _container;

    public CertificateValidatorFactory(IDependencyContainer container)
    {
        if (container == null)
        {
            throw new ArgumentNullException();
        }

        _container = container;
    }

    private IDependencyContainer Container => _container;

    public ICertificateValidator ResolveValidator(CertificateCandidate certificate)
    {
        // Registration is lazy, so a caller never has to set up the validators before the first
        // lookup.
        EnsureValidatorsRegistered();

        switch (certificate.CertificationMethod)
        {
            case DataCertificationMethod.NormeRexDesktop:
                {
                    return Container.Resolve<CertificateFileValidator>();
                }
            case DataCertificationMethod.Nivo:
                {
                    return Container.Resolve<NivoHashCertificateValidator>();
                }
            case DataCertificationMethod.SHA256:
                {
                    return Container.Resolve<Sha256CertificateValidator>();
                }

            default:
                throw new ArgumentOutOfRangeException(
                    $"{DataCertificationMethodExtensions.GetDescription(certificate.CertificationMethod)} validator not implemented.");
        }
    }

    private void EnsureValidatorsRegistered()
    {
        // The IsRegistered checks keep repeated lookups from registering a class twice.
        if (!Container.IsRegistered<CertificateFileValidator>())
        {
            Container.RegisterSingleton<
                CertificateFileValidator>();
        }

        if (!Container.IsRegistered<NivoHashCertificateValidator>())
        {
            Container.RegisterSingleton<
                NivoHashCertificateValidator>();
        }

        if (!Container.IsRegistered<Sha256CertificateValidator>())
        {
            Container.RegisterSingleton<
                Sha256CertificateValidator>();
        }
    }
}
