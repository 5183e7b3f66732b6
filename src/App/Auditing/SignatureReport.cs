using NormeRex.PlugIns.Signatures;

namespace App.Auditing
{
    /// <summary>
    /// Provides information for the state of the electronic signature process.
    /// </summary>
    internal class SignatureReport : ISignatureReport
    {
        /// <summary>
        /// Whether the document was signed.
        /// </summary>
        private readonly bool _isSigned;

        /// <summary>
        /// Whether the document should be saved by the host process.
        /// </summary>
        private readonly bool _shouldSaveDocument;

        /// <summary>
        /// Whether the document should be locked by the host process.
        /// </summary>
        private readonly bool _shouldLockDocument;

        /// <summary>
        /// Whether the document should be unlocked by the host process.
        /// </summary>
        private readonly bool _shouldUnlockDocument;

        /// <summary>
        /// Initializes a new instance of <see cref="SignatureReport"/>.
        /// </summary>
        /// <param name="isSigned">Whether the document was signed.</param>
        /// <param name="shouldSaveDocument">Whether the document should be saved.</param>
        /// <param name="shouldLockDocument">Whether the document should be locked.</param>
        /// <param name="shouldUnlockDocument">Whether the document should be unlocked.</param>
        private SignatureReport(bool isSigned, bool shouldSaveDocument, bool shouldLockDocument,
                                bool shouldUnlockDocument)
        {
            // The fields are readonly and set only here, so a report cannot change after the host
            // receives it.
            _isSigned = isSigned;
            _shouldSaveDocument = shouldSaveDocument;
            _shouldLockDocument = shouldLockDocument;
            _shouldUnlockDocument = shouldUnlockDocument;
        }

        /// <summary>
        /// Creates a report for a document that was not signed.
        /// </summary>
        /// <returns>An unsigned report.</returns>
        public static SignatureReport CreateUnsigned()
        {
            // An unsigned report never asks the host to save, lock or unlock, so a cancelled or
            // failed signing leaves the document untouched.
            return new SignatureReport(false, false, false, false);
        }

        /// <summary>
        /// Creates a report for a signed document.
        /// </summary>
        /// <param name="shouldSaveDocument">Whether the document should be saved.</param>
        /// <param name="shouldLockDocument">Whether the document should be locked.</param>
        /// <param name="shouldUnlockDocument">Whether the document should be unlocked.</param>
        /// <returns>A signed report.</returns>
        public static SignatureReport CreateSigned(bool shouldSaveDocument = false, bool shouldLockDocument = false,
                                                   bool shouldUnlockDocument = false)
        {
            // Every follow-up action defaults to false, so a caller passing no arguments gets a
            // signed report that asks the host for nothing further.
            return new SignatureReport(true, shouldSaveDocument, shouldLockDocument, shouldUnlockDocument);
        }

        /// <summary>
        /// Get the signing process completion status.
        /// </summary>
        public bool IsSigned => _isSigned;

        /// <summary>
        /// Whether the document should be saved by the host process.
        /// </summary>
        public bool ShouldSaveDocument => _shouldSaveDocument;

        /// <summary>
        /// Whether the document should be locked by the host process.
        /// </summary>
        public bool ShouldLockDocument => _shouldLockDocument;

        /// <summary>
        /// Whether the document should be unlocked by the host process.
        /// </summary>
        public bool ShouldUnlockDocument => _shouldUnlockDocument;
    }
}
