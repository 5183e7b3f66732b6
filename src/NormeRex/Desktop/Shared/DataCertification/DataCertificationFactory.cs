/*
 * Picks the ICertificateValidator implementation from security and licence state. The static
 * Create resolves the factory from the container and calls the private Create. That method reads
 * the security manager's enabled flag and certification method, and the licence features. These
 * services are resolved from the container on every property access, so each call sees the current
 * registrations.
 */
using System;
using App;
using NormeRex.Desktop.DataCertification;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Licensing;

namespace NormeRex.Desktop.Shared.DataCertification
{
  public class DataCertificationFactory
  {
    private readonly IDependencyContainer container;

    public DataCertificationFactory(IDependencyContainer container)
    {
      // A null container would otherwise fail only later, at the first property access, so it is
      // rejected here.
      if (container == null)
        throw new ArgumentNullException(nameof(container));

      this.container = container;
    }

    public static ICertificateValidator Create(IDependencyContainer container)
    {
      return container.Resolve<DataCertificationFactory>().Create();
    }

    private IDependencyContainer Container => container;

    private ISecurityManagerClient SecurityManager => Container.Resolve<ISecurityManagerClient>();

    private ILicenseFeatures LicenseFeatures => Container.Resolve<ILicenseFeatures>();

    private ICertificateValidator Create()
    {
      var method = SecurityManager.DataCertificationMethod;

      ICertificateValidator certificateValidator = null;
      if(SecurityManager.IsEnabled)
      {
        // The ComplianceWithSILIA licence feature overrides the configured method: when it is
        // present, the Nivo validator is used whatever the method is.
        if(IsInSiliaMode())
        {
          certificateValidator = Container.Resolve<NivoCertificateValidator>();
        }
        else
        {
          switch (method)
          {
            case DataCertificationMethod.NormeRexDesktop:
              certificateValidator = Container.Resolve<NormeRexCertificateValidator>();
              break;
            case DataCertificationMethod.Nivo:
              certificateValidator = Container.Resolve<NivoCertificateValidator>();
              break;
            case DataCertificationMethod.SHA256:
              certificateValidator = Container.Resolve<SHA256HashCertificateValidator>();
              break;
            // Any method value not listed leads to NullCertificateValidator, as disabled security
            // does below; all of that validator's checks return null.
            default:
              certificateValidator = Container.Resolve<NullCertificateValidator>();
              break;
          }
        }
      } 
      else
      {
        certificateValidator = Container.Resolve<NullCertificateValidator>();
      }

      return certificateValidator;
    }

    private bool IsInSiliaMode() => LicenseFeatures.HasFeature(Features.ComplianceWithSILIA);
  }
}
