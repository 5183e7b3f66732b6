/*
 * Read-only signature options, a signing check by reason id and protocol flag, and the signature
 * definitions.
 */
using NormeRex.Security.Data.Models;

namespace NormeRex.Desktop.Security
{
    public interface ISignaturesSettings
    {
        bool UseElectronicSignatures { get; }
        bool SignatureRequiresSignerToRemainValid { get; }
        bool CanUserSignDocument(string reasonId, bool isProtocol);
        ElectronicSignatureDefinitions GetElectronicSignatureDefinitions();
    }
}
