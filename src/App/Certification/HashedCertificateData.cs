using System;
using NormeRex.DataCertification;

namespace App.Certification
{
    /// <summary>
    /// HashedCertificateData contains the hashed data for certify the file.
    /// </summary>
    internal class HashedCertificateData
    {
        #region Fields

        private readonly byte[] dataHash;
        private readonly byte[] fileNameHash;
        private readonly byte[] createDateTimeHash;
        private readonly byte[] modifyDateTimeHash;
        private readonly byte[] pcFingerPrintHash;
        private readonly byte[] identifierHash;
        private readonly string dataHex;
        private readonly string fileNameHex;
        private readonly string createDateTimeHex;
        private readonly string modifyDateTimeHex;
        private readonly string pcFingerPrintHex;
        private readonly string identifierHex;

        /// <summary>
        /// The metadata array is stored as passed in; its HexValue entries were already computed by
        /// CertificateHasher.
        /// </summary>
        private readonly CertificateMetaData[] certificateMetaDataHex;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HashedCertificateData"/> class.
        /// </summary>
        /// <param name="dataHash">The data hash.</param>
        /// <param name="fileNameHash">The file name hash.</param>
        /// <param name="createDateTimeHash">The create date time hash.</param>
        /// <param name="modifyDateTimeHash">The modify date time hash.</param>
        /// <param name="pcFingerPrintHash">The PC finger print hash.</param>
        /// <param name="identifierHash">The identifier hash.</param>
        /// <param name="certificateMetaDataHex">The certificate MetaData Hex.</param>
        public HashedCertificateData(byte[] dataHash,
                                     byte[] fileNameHash,
                                     byte[] createDateTimeHash,
                                     byte[] modifyDateTimeHash,
                                     byte[] pcFingerPrintHash,
                                     byte[] identifierHash,
                                     CertificateMetaData[] certificateMetaDataHex)
        {
            this.dataHash = dataHash;
            this.fileNameHash = fileNameHash;
            this.createDateTimeHash = createDateTimeHash;
            this.modifyDateTimeHash = modifyDateTimeHash;
            this.pcFingerPrintHash = pcFingerPrintHash;
            this.identifierHash = identifierHash;
            this.certificateMetaDataHex = certificateMetaDataHex;
            // All hex strings are built once here from the arrays passed in; the arrays are
            // stored, not copied, so changing one afterwards changes the Hash property but not its
            // Hex string.
            dataHex = BitConverter.ToString(DataHash);
            // A null array throws ArgumentNullException from BitConverter, so every strategy
            // result must be non-null for construction to succeed.
            fileNameHex = BitConverter.ToString(FileNameHash);
            createDateTimeHex = BitConverter.ToString(CreateDateTimeHash);
            modifyDateTimeHex = BitConverter.ToString(ModifyDateTimeHash);
            pcFingerPrintHex = BitConverter.ToString(PcFingerPrintHash);
            // A 32-byte SHA-256 result turns into a 95-character string: 64 hex digits with 31
            // dashes between them.
            identifierHex = BitConverter.ToString(IdentifierHash);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the hash of the data file.
        /// </summary>
        public byte[] DataHash
        {
            get { return dataHash; }
        }

        /// <summary>
        /// Gets the hash of the file name.
        /// </summary>
        public byte[] FileNameHash
        {
            get { return fileNameHash; }
        }

        /// <summary>
        /// Gets the hash of the data creation date time.
        /// </summary>
        public byte[] CreateDateTimeHash
        {
            get { return createDateTimeHash; }
        }

        /// <summary>
        /// Gets the hash of the data modify date time.
        /// </summary>
        public byte[] ModifyDateTimeHash
        {
            get { return modifyDateTimeHash; }
        }

        /// <summary>
        /// Gets the hash of the model and serial number of the computer.
        /// </summary>
        public byte[] PcFingerPrintHash
        {
            get { return pcFingerPrintHash; }
        }

        /// <summary>
        /// Gets the hash of the primary identifier.
        /// </summary>
        public byte[] IdentifierHash
        {
            get { return identifierHash; }
        }

        /// <summary>
        /// Gets the converting the data hash to hex-string.
        /// </summary>
        public string DataHex
        {
            get { return dataHex; }
        }

        /// <summary>
        /// Gets the converting the file name hash to hex-string.
        /// </summary>
        public string FileNameHex
        {
            get { return fileNameHex; }
        }

        /// <summary>
        /// Gets the converting the create date time hash to hex-string.
        /// </summary>
        public string CreateDateTimeHex
        {
            get { return createDateTimeHex; }
        }

        /// <summary>
        /// Gets the converting the modify date time hash to hex-string.
        /// </summary>
        public string ModifyDateTimeHex
        {
            get { return modifyDateTimeHex; }
        }

        /// <summary>
        /// Gets the converting the pc finger print hash to hex.
        /// </summary>
        public string PcFingerPrintHex
        {
            get { return pcFingerPrintHex; }
        }

        /// <summary>
        /// Gets the converting the identifier hash to hex-string.
        /// </summary>
        public string IdentifierHex
        {
            get { return identifierHex; }
        }

        /// <summary>
        /// Gets the certificate MetaData with HexValue.
        /// </summary>
        public CertificateMetaData[] CertificateMetaDataHex
        {
            get { return certificateMetaDataHex; }
        }

        #endregion
    }
}
