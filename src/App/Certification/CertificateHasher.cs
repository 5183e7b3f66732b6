/*
 * Turns CertifiedFileData into HashedCertificateData by running one strategy's ComputeProof over
 * six fields and over every metadata value. The strategy is fixed at construction and must not be
 * null. Metadata entries are copied with Key and Value unchanged, and the hashed value is added as
 * hyphenated hex.
 */
using System;
using System.Collections.Generic;
using NormeRex.DataCertification;

namespace App.Certification
{
    /// <summary>
    /// <para> CertificateHasher creates the hashed data of a certified file.</para>
    /// </summary>
    internal class CertificateHasher
    {
        #region Fields

        private readonly ICertificationStrategy cryptographicHashFunction;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateHasher"/> class.
        /// </summary>
        /// <param name="cryptographicHashFunction">The certification strategy.</param>
        /// <exception cref="System.ArgumentNullException">The cryptographicHashFunction.</exception>
        public CertificateHasher(ICertificationStrategy cryptographicHashFunction)
        {
            if (cryptographicHashFunction == null)
            {
                throw new ArgumentNullException("cryptographicHashFunction");
            }

            this.cryptographicHashFunction = cryptographicHashFunction;
        }

        #endregion

        #region Properties

        private ICertificationStrategy CryptographicHashFunction
        {
            get { return cryptographicHashFunction; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Hashes the certified file data with the certification strategy.
        /// </summary>
        /// <param name="certifiedFileData">The certified file data.</param>
        /// <returns>The hashed certificate data.</returns>
        /// <exception cref="System.ArgumentNullException">certifiedFileData.</exception>
        public HashedCertificateData HashCertifiedFile(
            CertifiedFileData certifiedFileData)
        {
            if (certifiedFileData == null)
            {
                throw new ArgumentNullException("certifiedFileData");
            }

            // The argument order must match HashedCertificateData's constructor: data, file name,
            // creation text, modification text, fingerprint, identifier, metadata. Swapping two
            // byte[] arguments still compiles but attaches each hash to the wrong property.
            return new HashedCertificateData(
                CryptographicHashFunction.ComputeProof(certifiedFileData.Data),
                CryptographicHashFunction.ComputeProof(certifiedFileData.FileName),
                CryptographicHashFunction.ComputeProof(certifiedFileData.CreateDateTimeText),
                CryptographicHashFunction.ComputeProof(certifiedFileData.ModifyDateTimeText),
                CryptographicHashFunction.ComputeProof(certifiedFileData.PcFingerPrint),
                CryptographicHashFunction.ComputeProof(certifiedFileData.Identifier),
                CertificateMetaDataForCertificationMethod(certifiedFileData.CertificateMetaData)
                );
        }

        /// <summary>
        /// Gets the certificate metaData for certification.
        /// </summary>
        /// <param name="metaData">The metaData.</param>
        /// <returns>The metaData with hashed hex values.</returns>
        private CertificateMetaData[] CertificateMetaDataForCertificationMethod(CertificateMetaData[] metaData)
        {
            // A null metadata array passes through as null rather than becoming an empty array.
            if (metaData == null)
            {
                return null;
            }

            var metaDataHex = new List<CertificateMetaData>();
            foreach (CertificateMetaData dataCertificateMetaData in metaData)
            {
                // One null Value throws and abandons the whole hash, including entries already
                // processed.
                if (dataCertificateMetaData.Value == null)
                {
                    throw new ArgumentNullException("Value");
                }

                // For example, proof bytes 0x1F, 0x02 give "1F-02". This is the same conversion
                // HashedCertificateData applies to the six other fields.
                string hashedValueHex = BitConverter.ToString(CryptographicHashFunction.ComputeProof(dataCertificateMetaData.Value));

                metaDataHex.Add(new CertificateMetaData
                    {
                        Key = dataCertificateMetaData.Key,
                        Value = dataCertificateMetaData.Value,
                        HexValue = hashedValueHex
                    });
            }

            // The output has one entry per input entry, in the same order.
            return metaDataHex.ToArray();
        }
        #endregion
    }
}
