/*
 * Common contract for the ways to prove data: each strategy reports its method and can compute or
 * check a proof for a string.
 */
using NormeRex.DataCertification;

namespace App.Certification
{
    internal interface ICertificationStrategy
    {
        CertificationMethod CertificationMethod { get; }

        byte[] ComputeProof(string data);

        bool VerifyProof(string data, string encryptedData);
    }
}
