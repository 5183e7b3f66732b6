/*
 * Converts a password between a string and AES ciphertext bytes, using one provider set up once in
 * the constructor with a fixed key, IV and zero padding. Encrypt trims the password, writes it as
 * UTF-8 through a CryptoStream into memory and returns the bytes. Decrypt reads bytes back through
 * a decryptor and strips trailing padding and whitespace. Both log failures as fatal before
 * throwing.
 */
using NormeRex.PlugIns.Logging;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Metadata
{
    internal class PasswordEncryptor
    {
        /// <summary>
        /// Encrypt and Decrypt each create a fresh transform from this provider, so both always use
        /// the same key and IV.
        /// </summary>
        private readonly AesCryptoServiceProvider m_provider;
        private readonly ILog m_log;

        private const string KEY = "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA=";
        private const string IV = "4nGuJyp8+Huryf6ywRAJVA==";

        private ILog Log { get { return m_log; } }

        public PasswordEncryptor(ILog log)
        {
            if(log == null)
                throw new ArgumentNullException("log");

            m_log = log;

            m_provider = new AesCryptoServiceProvider();
            m_provider.Key = Convert.FromBase64String(KEY);
            m_provider.IV = Convert.FromBase64String(IV);
            // Zero padding fills the last 16-byte block with '\0'; a 5-byte password becomes 16
            // bytes, and Decrypt trims those 11 nulls.
            m_provider.Padding = PaddingMode.Zeros;
        }

        public string Decrypt(byte[] encodedData)
        {
            try
            {
                using (var decryptor = m_provider.CreateDecryptor())
                using (var readerStream = new MemoryStream(encodedData))
                using (var decoderStream = new CryptoStream(readerStream, decryptor, CryptoStreamMode.Read))
                using (var reader = new StreamReader(decoderStream, Encoding.UTF8))
                {
                    //this trims the added encryption characters
                    return reader.ReadToEnd().TrimEnd(new char[] { '\0', '\u0010' }).Trim();
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("Unexpected crypto exception:",ex);
                throw;
            }
        }

        public byte[] Encrypt(string password)
        {
            try
            {
                using (var encryptor = m_provider.CreateEncryptor())
                using (var writerStream = new MemoryStream())
                using (var encoderStream = new CryptoStream(writerStream, encryptor, CryptoStreamMode.Write))
                using (var writer = new StreamWriter(encoderStream) { AutoFlush = true })
                {
                    writer.Write(password.Trim());
                    encoderStream.Flush();
                    // Writes the final padded block; without it the last partial block stays in
                    // the transform and ToArray returns too few bytes.
                    encoderStream.FlushFinalBlock();

                    return writerStream.ToArray();
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("Failed to encrypt password:", ex);

                // Any failure is reported as an ArgumentException about the password, with the
                // original kept as the inner exception.
                throw new ArgumentException(
                    "The password for Word/Excel Report Protection contains invalid characters, their combination, or both. Please try another password.",
                    ex);
            }

        }
    }
}
