/*
 * Proves data by hashing it with SHA-256 and then RSA-signing that digest, combining the other two
 * strategies. Signing and checking both rebuild the digest from the text, so the signature covers
 * only the 32-byte hash.
 */
using System;
using NormeRex.DataCertification;

namespace App.Certification
{
    /// <summary>
    /// This class calculates Sha256, encoded with a digital signature.
    /// </summary>
    internal class HashSha256SignatureCertifier : ICertificationStrategy
    {
        public HashSha256SignatureCertifier(DigitalSignatureCertifier digitalSignature, Sha256Certifier sha256Hash)
        {
            _digitalSignature = digitalSignature ?? throw new ArgumentNullException(nameof(digitalSignature));
            _sha256Hash = sha256Hash ?? throw new ArgumentNullException(nameof(sha256Hash));
        }

        private readonly DigitalSignatureCertifier _digitalSignature;

        private readonly Sha256Certifier _sha256Hash;

        public CertificationMethod CertificationMethod => CertificationMethod.HashSha256WithDigitalSignature;

        public byte[] ComputeProof(string data)
        {
            // The text becomes UTF-8 bytes, then a 32-byte SHA-256 digest, and that digest is
            // signed, with SignData hashing it again with SHA-1.
            return _digitalSignature.SignBytes(_sha256Hash.ComputeProof(data));
        }

        public bool VerifyProof(string data, string encryptedData)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (string.IsNullOrEmpty(encryptedData)) throw new ArgumentException(nameof(encryptedData));

            // The dashes are stripped so proofs in the dash-separated hex form that
            // BitConverter.ToString produces are accepted.
            var encrptedDataBytes = HexConverter.FromHexString(encryptedData.Replace("-", ""));

            return _digitalSignature.VerifyBytes(_sha256Hash.ComputeProof(data), encrptedDataBytes);
        }
    }
}
