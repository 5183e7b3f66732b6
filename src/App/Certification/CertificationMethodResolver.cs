/*
 * Turns a CertificationMethod value into the ICertificationStrategy registered for it in the
 * dependency container. Lookup is by the enum member's name, so each strategy must be registered
 * under that exact name.
 */
using NormeRex.DataCertification;
using NormeRex.PlugIns;

namespace App.Certification
{
    internal class CertificationMethodResolver
    {
        #region Class scope variables

        private readonly IDependencyContainer _connection;

        #endregion

        #region Methods

        public CertificationMethodResolver(IDependencyContainer connection)
        {
            _connection = connection;
        }

        /// <summary>
        /// Retrieves an interface of the specified a certification mechanism.
        /// </summary>
        /// <param name="certificationMethod">The certification method.</param>
        /// <returns>A certification mechanism interface.</returns>
        public ICertificationStrategy ResolveStrategy(CertificationMethod certificationMethod)
        {
            // For CertificationMethod.DigitalSignature the key is "DigitalSignature"; an
            // unregistered name fails inside the container's Resolve.
            return _connection.Resolve<ICertificationStrategy>(certificationMethod.ToString());
        }

        #endregion
    }
}
