/*
 * Declares what a signature plug-in provides: dialogs for signing and viewing signatures,
 * validation of a signatures file, protocol approval checks, and lock and authorship-permission
 * queries tied to an AuthoredOperation. Signing and permission calls return an ISignatureReport
 * whose flags tell the caller what to do next.
 */
using NormeRex.Data.Xml;
using NormeRex.Security.Data.Models;

namespace NormeRex.PlugIns.Signatures
{
    public enum SignaturesState
    {
        NotSigned,
        Invalid,
        Valid
    }

    /// <summary>
    /// The Should flags are instructions for the caller to save, lock or unlock the document; the
    /// report itself does not act on them.
    /// </summary>
    public interface ISignatureReport
    {
        bool IsSigned { get; }
        bool ShouldSaveDocument { get; }
        bool ShouldLockDocument { get; }
        bool ShouldUnlockDocument { get; }
    }

    public interface IElectronicSignatures
    {
        ISignatureReport DisplaySignDialog(string electronicSignaturesFilePath, bool isProtocol, bool isSaveOptionAvailable, bool isDocumentReadOnly);
        void DisplayViewSignaturesDialog(string electronicSignaturesFilePath, bool isProtocol);
        void DisplayProtocolNotApprovedMessage();
        SignaturesState ValidateSignatures(string electronicSignaturesFilePath);
        bool ValidateProtocolApproval(string protocolFilePath, bool showNotification);
        SignsSign[] GetAllValidSignatures(string electronicSignaturesFilePath);
        ElectronicSignatureDefinitions GetElectronicSignatureDefinitions();
        ISignatureReport ResolveResultsAuthorshipPermission(string electronicSignaturesFilePath, AuthoredOperation operation, bool isDocumentReadOnly, bool suppressDialogs);
        void DisplayForbiddenAutoLoginOperationMessage(AuthoredOperation operation);
        bool GetIsAuthenticatedOrHasResultsAuthorshipPermission(AuthoredOperation operation);
        /// <summary>
        /// Takes the document's own path, whereas GetIsLocked takes the signatures file path.
        /// </summary>
        bool GetIsDocumentLocked(string documentPath);
        bool GetIsLocked(string electronicSignaturesFilePath);
    }
}
