/*
 * Signs and verifies text by first reducing it to its 32-byte SHA-256 digest of the UTF-8 bytes
 * and then passing that digest to DigitalSignature, which must already be initialized.
 */
namespace NormeRex.DataCertification.Common.Cryptography
{
    public static class Sha256HashDigitalSignature
    {
        public static byte[] GetSignedHash(string str)
        {
            byte[] signature = DigitalSignature.SignData(Sha256Hash.GetHash(str));

            return (signature);
        }

        public static bool VerifySign(string str, byte[] signature)
        {
            // This gives true only when the string is the one that was signed, since both sides
            // hash it the same way.
            bool isValid = DigitalSignature.VerifySignature(Sha256Hash.GetHash(str), signature);

            return (isValid);
        }
    }
}
