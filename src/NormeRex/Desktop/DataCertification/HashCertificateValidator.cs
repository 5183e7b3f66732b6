/*
 * Validates data files against hash certificate files, with the hash algorithm chosen by a
 * subclass through GetHashValidator. That validator is created on first use and then reused for
 * every later call on the same instance. Each public method passes its data file path, together
 * with a private method, to the protected file operations' Execute. When no certificate path is
 * given, the hash validator derives one from the data file path. ValidateFiles drops results that
 * are null or whitespace, so it returns only messages with content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.DataCertification.HashAlgorithms;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Interfaces;

namespace NormeRex.Desktop.DataCertification
{
    public abstract class HashCertificateValidator : ICertificateValidator
    {
        private readonly IProtectedFileOperations _fileOperations;
        /// <summary>
        /// Defers the abstract GetHashValidator call until first needed, which keeps a virtual call
        /// out of the constructor; Lazy's default mode also makes that first creation thread-safe.
        /// </summary>
        private readonly Lazy<HashValidatorBase> _hashLazy;

        protected HashCertificateValidator(IProtectedFileOperations fileOperations)
        {
            _fileOperations = fileOperations ?? throw new ArgumentNullException(nameof(fileOperations));
            _hashLazy = new Lazy<HashValidatorBase>(GetHashValidator);
        }

        private IProtectedFileOperations FileOperations => _fileOperations;
        private HashValidatorBase HashValidator => _hashLazy.Value;

        public string ValidateFile(string dataFilePath) {
            return FileOperations.Execute(ValidateExistingCertificate, dataFilePath);
        }

        public string ValidateFile(string dataFilePath, string certificateFilePath) {
            // The explicit certificate path replaces the one the hash validator would otherwise
            // derive from the data file path.
            return FileOperations.Execute(_ => ValidateExistingCertificate(_, certificateFilePath), dataFilePath);
        }

        public string[] ValidateFiles(IEnumerable<string> filePaths) {
            var paths = filePaths != null ? filePaths.ToArray() : Array.Empty<string>();
            // A null sequence is treated as empty; for example, three paths where two produce
            // blank results give a one-element array.
            return paths.Select(p => FileOperations.Execute(ValidateExistingCertificate, p)).Where(check => !string.IsNullOrWhiteSpace(check)).ToArray();
        }

        public string GetCertificateFilePath(string dataFilePath)
        {
            return FileOperations.Execute(HashValidator.GetCertificateFilePath, dataFilePath);
        }

        public MetaDataData[] GetCertificateMetaData(string filePath)
        {
            return Array.Empty<MetaDataData>();
        }

        protected abstract HashValidatorBase GetHashValidator();

        private string ValidateExistingCertificate(string dataFilePath) {
            return ValidateExistingCertificate(dataFilePath, HashValidator.GetCertificateFilePath(dataFilePath));
        }

        /// <summary>
        /// The hash validator takes the certificate path first and the data file path second, the
        /// reverse of this method's parameters.
        /// </summary>
        private string ValidateExistingCertificate(string dataFilePath, string certificateFilePath) {
            // The data file's own hash is compared with the certificate file.
            return HashValidator.ValidateCertificateFile(certificateFilePath, dataFilePath);
        }
    }
}
