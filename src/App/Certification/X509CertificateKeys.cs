/*
 * Loads an RSA key pair from a PFX file embedded in the assembly. The private key is exported once
 * to XML and its provider disposed, so signers rebuild it from PrivateKeyXml, while the public key
 * stays live in PublicKey. Construction fails if the resource is missing or either key is absent,
 * and Dispose releases only the public key.
 */
using System;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using NormeRex.DataCertification.Exceptions;
using NormeRex.PlugIns.Logging;

namespace App.Certification
{
    /// <summary>
    /// Handles connection to X509 Certificate.
    /// Connection to the certificate is handled using a pfx file, which is an embedded resource in this assembly.
    /// </summary>
    internal class X509CertificateKeys : IDisposable
    {
        /// <summary>
        /// X509CertificateKeys class constructor.
        /// This constructor handles the extraction and retrieval of the public and private keys from an embedded pfx file, of which has been set to connect to the defined certificate.
        /// </summary>
        /// <param name="log">An ILog interface instance.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if the log parameter is null.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// Thrown if the private or public keys are not defined.
        /// </exception>
        public X509CertificateKeys(ILog log)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));

            Log.Info($"Initialization of X509 Certificate");
            
            // The PFX is opened with an empty password, and Exportable is needed for the private
            // key to be exported to XML below.
            var certificate = new X509Certificate2(GetPfxFileBytes(), String.Empty, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);

            var privateKey = certificate.PrivateKey as System.Security.Cryptography.RSACryptoServiceProvider;

            // The public key is read before the private key check, but it is only checked after a
            // private key has been found.
            PublicKey = certificate.PublicKey.Key as System.Security.Cryptography.RSACryptoServiceProvider;

            if (privateKey == null)
            {
                Log.Info($"Private key is not defined.");
                throw new InvalidOperationException("Private key is not defined.");
            }

            // Passing true includes the private parameters, so this XML string carries the whole
            // key pair.
            _privateKeyXml = privateKey.ToXmlString(true);

            // Only the exported XML is kept; the provider is disposed here, which is why signers
            // must rebuild it.
            privateKey.Dispose();

            if (PublicKey == null)
            {
                Log.Info($"Public key is not defined.");
                throw new InvalidOperationException("Public key is not defined.");
            }
        }

        private readonly ILog _log;

        private ILog Log => _log;

        private readonly string _privateKeyXml;

        public string PrivateKeyXml => _privateKeyXml;

        public System.Security.Cryptography.RSACryptoServiceProvider PublicKey { get; }

        /// <summary>
        /// Obtains the embedded pfx file containing certificate connection (private and public keys) details to get access to the available certificate.
        /// </summary>
        /// <returns>A pfx file in byte format.</returns>
        /// <exception cref="PfxFileNotExistsException">
        /// Thrown if the pfx file informatoin is not found.
        /// </exception>
        private byte[] GetPfxFileBytes()
        {
            byte[] pfxBytes;
            // The resource name must match the embedded resource's name exactly, or the stream is
            // null.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("NormeRex.DataCertification.NormeRexCryptKey.pfx"))
            {
                if (stream == null) throw new PfxFileNotExistsException("The PFX certificate data not exists.");
                // The buffer is sized from the stream's reported length, so the whole resource is
                // meant to be read in one Read call.
                pfxBytes = new byte[stream.Length];
                var readCount = stream.Read(pfxBytes, 0, pfxBytes.Length);
            }
            return pfxBytes;
        }

        /// <summary>
        /// Disposes the X509CertificateKeys resource.
        /// </summary>
        public void Dispose()
        {
            // Any caller still holding PublicKey, such as DigitalSignatureCertifier, can no longer
            // verify once this runs.
            PublicKey?.Dispose();
        }
    }
}
