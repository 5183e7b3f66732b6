/*
 * Lists the three ways data can be proven: hash only, hash then signature, and signature alone.
 */
namespace NormeRex.DataCertification
{
    /// <summary>
    /// Member names double as lookup keys in CertificationMethodResolver, so renaming a member
    /// changes which strategy resolves.
    /// </summary>
    public enum CertificationMethod
    {
        HashSha256,
        HashSha256WithDigitalSignature,
        DigitalSignature,
    }
}
