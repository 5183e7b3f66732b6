/*
 * Turns strings into AES-encrypted bytes and back, using one provider that the constructor sets up
 * from fixed Base64 key and IV values with zero padding. Encrypt trims the text and writes it
 * through a CryptoStream into memory. Decrypt reverses this, then strips the zero characters the
 * padding added. Because of the trimming, leading or trailing whitespace and trailing '\0'
 * characters are lost on a round trip.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using NormeRex.Common;
using static NormeRex.Common.Logger;

namespace NormeRex.Desktop.Security
{
    //! Class to perform symmetric encryption of string data with an AES key.
    public class SymmetryStringEncryptor
    {
        //! 256 bit AES key, packed with Base64 encoding.
        private const string AES_KEY64 = "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA=";
        //! 128 bit IV
        private const string AES_IV64 = "AAAAAAAAAAAAAAAAAAAAAA==";

        private readonly AesCryptoServiceProvider _provider;

        public SymmetryStringEncryptor()
        {
            // Zero padding fills the last 16-byte block with zeros, so a 5-byte text encrypts to
            // 16 bytes.
            _provider = new AesCryptoServiceProvider
            {
                Key = Convert.FromBase64String(AES_KEY64),
                IV = Convert.FromBase64String(AES_IV64),
                Padding = PaddingMode.Zeros
            };
        }

        public byte[] Encrypt(string data)
        {
            ICryptoTransform transform = null;
            try
            {
                transform = _provider.CreateEncryptor();
                using (var encStream = new MemoryStream())
                using (var cryStream = new CryptoStream(encStream, transform, CryptoStreamMode.Write))
                using (var writer = new StreamWriter(cryStream) {AutoFlush = true})
                {
                    // StreamWriter writes UTF-8 by default, which matches the UTF-8 reader in
                    // Decrypt; a null argument throws here and ends in the catch below.
                    writer.Write(data.Trim());
                    cryStream.Flush();
                    // FlushFinalBlock pads and encrypts the last partial block; without it,
                    // ToArray would miss the final block.
                    cryStream.FlushFinalBlock();
                    // The array is read while the streams are still open, before the using blocks
                    // dispose them.
                    return encStream.ToArray();
                }
            }
            catch (Exception e)
            {
                Write.Fatal("Failed to encrypt password:", e);
                // Every failure is logged and rethrown as an ArgumentException that keeps the
                // original exception as its inner exception.
                throw new ArgumentException(
                    "The password for Word/Excel Report Protection contains invalid characters, their combination, or both. Please try another password.", e);
            }
            finally
            {
                // A fresh transform is created on each call and always disposed; the null check
                // covers a failure inside CreateEncryptor.
                transform?.Dispose();
            }
        }

        public string Decrypt(byte[] data)
        {
            ICryptoTransform transform = null;
            try
            {
                transform = _provider.CreateDecryptor();
                using (var encrStream = new MemoryStream(data))
                using (var cryStream = new CryptoStream(encrStream, transform, CryptoStreamMode.Read))
                using (var reader = new StreamReader(cryStream, System.Text.Encoding.UTF8))
                {
                    // The padding comes back as '\0' characters, e.g. "abcde" plus eleven '\0',
                    // which are trimmed back to "abcde"; (char)16 is stripped as well.
                    return reader.ReadToEnd().TrimEnd('\0', (char)16).Trim();
                }
            }
            catch (Exception e)
            {
                Write.Fatal("Unexpected crypto exception:", e);
                // Unlike Encrypt, the original exception is rethrown unchanged, keeping its type
                // and stack trace.
                throw;
            }
            finally
            {
                transform?.Dispose();
            }
        }
    }
}
