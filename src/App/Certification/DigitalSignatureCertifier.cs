/*
 * Signs text with the RSA private key held by X509CertificateKeys and checks signatures with its
 * public key. Text is turned into UTF-16 bytes, signed with SHA-1 as the digest, and checked
 * against a hex string. The byte-level SignBytes and VerifyBytes are also used by
 * HashSha256SignatureCertifier to sign a digest instead of raw text.
 */
using System;
using NormeRex.DataCertification;
using System.Text;

namespace App.Certification
{
    internal class DigitalSignatureCertifier : ICertificationStrategy
    {
        #region Class scope variables

        private readonly X509CertificateKeys _certificate;

        #endregion

        #region Properties

        public CertificationMethod CertificationMethod => CertificationMethod.DigitalSignature;

        #endregion

        #region Methods

        public DigitalSignatureCertifier(X509CertificateKeys certificate)
        {
            _certificate = certificate ?? throw new ArgumentNullException(nameof(certificate));
        }

        public byte[] ComputeProof(string data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));

            // Encoding.Unicode is UTF-16, so a proof made here only verifies against the same
            // UTF-16 bytes; it does not match a signature over UTF-8 bytes of the same text.
            return SignBytes(GetBytes(data));
        }

        public byte[] SignBytes(byte[] data)
        {
            // A new RSA provider is built from the private key XML on every call and disposed at
            // once, so no private key object outlives the call.
            using (var privateKey = GetPrivateCertificateKey())
            {
                return privateKey.SignData(data, new System.Security.Cryptography.SHA1Managed());
            }
        }

        /// <summary>
        /// Retrieves the private certificate key.
        /// </summary>
        private System.Security.Cryptography.RSACryptoServiceProvider GetPrivateCertificateKey()
        {
            if (string.IsNullOrEmpty(_certificate.PrivateKeyXml))
            {
                throw new ArgumentNullException(nameof(_certificate.PrivateKeyXml));
            }

            var privateKey = new System.Security.Cryptography.RSACryptoServiceProvider();
            privateKey.FromXmlString(_certificate.PrivateKeyXml);

            return privateKey;
        }

        public bool VerifyProof(string data, string encryptedData)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (string.IsNullOrEmpty(encryptedData)) throw new ArgumentException(nameof(encryptedData));

            // The dashes are removed so the hex form BitConverter.ToString produces, such as
            // "0A-1B-2C", is accepted as well as plain "0A1B2C".
            return VerifyBytes(GetBytes(data), HexConverter.FromHexString(encryptedData.Replace("-", "")));
        }

        public bool VerifyBytes(byte[] data, byte[] encryptedData)
        {
            // The public key belongs to the X509CertificateKeys instance and is disposed with it,
            // so this certifier must not be used after that.
            return _certificate.PublicKey.VerifyData(data, new System.Security.Cryptography.SHA1Managed(), encryptedData);
        }

        #endregion

        #region Private functions

        private static byte[] GetBytes(string data)
        {
            return Encoding.Unicode.GetBytes(data);
        }

        #endregion

    }
}
