/*
 * Computes SHA-256 digests of a stream or of a string; each call creates its own SHA256Managed
 * instance, so calls share no state.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace NormeRex.DataCertification.Common.Cryptography
{
    public static class Sha256Hash
    {
        public static byte[] GetHash(Stream stream)
        {
            SHA256Managed sha256Managed = new SHA256Managed();
            // The hash covers the stream from its current position to its end.
            return (sha256Managed.ComputeHash(stream));
        }

        public static byte[] GetHash(string str)
        {
            SHA256Managed sha256Managed = new SHA256Managed();
            // The text is hashed as UTF-8, so "é" adds two bytes; the result is always 32 bytes.
            return (sha256Managed.ComputeHash(Encoding.UTF8.GetBytes(str), 0, Encoding.UTF8.GetByteCount(str)));
        }
    }
}
