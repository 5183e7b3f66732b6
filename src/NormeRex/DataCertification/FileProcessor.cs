using System;
using System.IO;
using App.Certification;
using NormeRex.DataCertification.Gateways;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;

namespace NormeRex.DataCertification
{
    /// <summary>
    /// Base file processor class.
    /// </summary>
    public abstract class FileProcessor
    {
        private readonly IDependencyContainer container;
        private readonly IXmlGateway xmlGateway;
        private readonly CertifiedFileReader2 certifiedFileReader;
        private readonly CertificationMethodResolver hashProvider;
        private readonly ILog log;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileProcessor"/> class.
        /// </summary>
        /// <param name="container">The dependency injection container.</param>
        internal FileProcessor(IDependencyContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            this.container = container;
            // The collaborators are resolved once here, so a registration missing from the
            // container fails at construction rather than partway through certifying a file.
            xmlGateway = container.Resolve<IXmlGateway>();
            certifiedFileReader = container.Resolve<CertifiedFileReader2>();
            hashProvider = container.Resolve<CertificationMethodResolver>();
            log = container.Resolve<ILog>();
        }

        /// <summary>
        /// Gets the container.
        /// </summary>
        private IDependencyContainer Container
        {
            get { return container; }
        }

        /// <summary>
        /// Gets the XML gateway.
        /// </summary>
        internal IXmlGateway XmlGateway
        {
            get { return xmlGateway; }
        }

        /// <summary>
        /// Gets the certified file reader.
        /// </summary>
        internal CertifiedFileReader2 CertifiedFileReader
        {
            get { return certifiedFileReader; }
        }

        /// <summary>
        /// Gets the certification method resolver.
        /// </summary>
        internal CertificationMethodResolver CryptographicHashFunctionProvider
        {
            get { return hashProvider; }
        }

        /// <summary>
        /// Gets the log.
        /// </summary>
        private ILog Log
        {
            get { return log; }
        }

        /// <summary>
        /// Validates inputs.
        /// </summary>
        /// <param name="dataFilePath">The data file path.</param>
        /// <param name="primaryIdentifier">The primary identifier.</param>
        /// <param name="certificationMethod">The certification method.</param>
        /// <exception cref="System.ArgumentException">
        /// Data file was not specified.
        /// or
        /// Primary identifier was not specified.
        /// </exception>
        /// <exception cref="System.IO.FileNotFoundException"></exception>
        internal void ValidateInputs(string dataFilePath, string primaryIdentifier,
                                     CertificationMethod certificationMethod)
        {
            // The checks run in a fixed order, so a call with both an empty path and an empty
            // identifier reports only the path; each failure is logged as fatal before it is
            // thrown.
            if (string.IsNullOrEmpty(dataFilePath))
            {
                Log.Fatal("Data file was not specified.", DefaultException.NoException);
                throw new ArgumentException("Data file was not specified.");
            }

            // A path that is not empty but names no file ends here with FileNotFoundException,
            // before any hashing begins.
            if (!File.Exists(dataFilePath))
            {
                var message = string.Format("Data file \"{0}\" is not exists.", dataFilePath);
                Log.Fatal(message, DefaultException.NoException);
                throw new FileNotFoundException(message);
            }

            // The identifier is only checked for null or empty, so a value made of whitespace
            // alone passes.
            if (string.IsNullOrEmpty(primaryIdentifier))
            {
                Log.Fatal("Primary identifier was not specified.", DefaultException.NoException);
                throw new ArgumentException("Primary identifier was not specified.");
            }

            // The method is checked last, after the file is known to exist.
            VerifyCertificationMethodIsValid(certificationMethod);
        }

        /// <summary>
        /// Verifies the certification method is valid.
        /// </summary>
        /// <param name="certificationMethod">The certification method.</param>
        /// <exception cref="System.InvalidOperationException"></exception>
        private void VerifyCertificationMethodIsValid(CertificationMethod certificationMethod)
        {
            // These three values are the only methods accepted, and they match the three
            // strategies registered by name in ContainerExtensions; a new enum value must be added
            // both here and there, or it is rejected here.
            if (certificationMethod != CertificationMethod.DigitalSignature &&
                certificationMethod != CertificationMethod.HashSha256WithDigitalSignature &&
                certificationMethod != CertificationMethod.HashSha256)
            {
                var message = string.Format("Invalid certification method: {0}", certificationMethod);
                Log.Fatal(message, DefaultException.NoException);
                throw new InvalidOperationException(message);
            }
        }
    }
}
