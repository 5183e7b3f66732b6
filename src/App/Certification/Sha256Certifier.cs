/*
 * Proves data by its SHA-256 hash alone, using no key. Text is hashed as UTF-8, and a proof is
 * checked by comparing hex strings.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using NormeRex.DataCertification;

namespace App.Certification
{
    internal class Sha256Certifier : ICertificationStrategy
    {
        #region Class scope variables

        /// <summary>
        /// One hash object is created per instance and used by every call on that instance.
        /// </summary>
        private readonly SHA256Managed _sha256;

        #endregion

        #region Properties

        public CertificationMethod CertificationMethod => CertificationMethod.HashSha256;

        #endregion

        #region Methods

        public Sha256Certifier()
        {
            _sha256 = new SHA256Managed();
        }

        /// <summary>
        /// This overload hashes a stream from its current position to its end and is not part of
        /// ICertificationStrategy.
        /// </summary>
        public byte[] ComputeProof(Stream data)
        {
            return _sha256.ComputeHash(data);
        }

        public byte[] ComputeProof(string data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            // Hashing the whole UTF-8 buffer with an explicit offset and length gives the 32-byte
            // digest; an empty string yields the SHA-256 of zero bytes.
            return _sha256.ComputeHash(Encoding.UTF8.GetBytes(data), 0, Encoding.UTF8.GetByteCount(data));
        }

        public bool VerifyProof(string data, string encryptedData)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (string.IsNullOrEmpty(encryptedData)) throw new ArgumentException(nameof(encryptedData));

            // The proof must match BitConverter.ToString output exactly, uppercase and
            // dash-separated as in "9F-86-D0-…", because Equals here is ordinal and
            // case-sensitive.
            return (BitConverter.ToString(ComputeProof(data)).Equals(encryptedData));
        }


        #endregion
    }
}
