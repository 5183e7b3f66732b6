/*
 * Turns a string into AES-encrypted bytes and back, using a fixed key and IV set once in the
 * constructor. Encrypt trims the text, writes it through a StreamWriter into a CryptoStream backed
 * by memory, and returns the buffer. Decrypt reads the bytes back through a StreamReader and
 * strips trailing padding characters and whitespace. Each call creates and disposes its own
 * transform from the one shared provider. Leading and trailing whitespace of the original text is
 * not preserved.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using NormeRex.Common;

namespace NormeRex.Desktop.Security.Helpers
{
    /// <summary>
    /// SymmetryEncryptor does sumetry encryption/decryption using AES encryption.
    /// </summary>
    public class SymmetryStringEncryptor
    {
        private const string KEY = "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA=";
        private const string IV = "AAAAAAAAAAAAAAAAAAAAAA==";
        private readonly AesCryptoServiceProvider  aesCryptoServiceProvider;

        public SymmetryStringEncryptor()
        {
            // Zero padding fills the last block with zero bytes, and input that already fills
            // whole blocks gets no extra block. For example, "abc" encoded as UTF-8 is 3 bytes and
            // encrypts to 16 bytes, while 16 bytes of text also stays at 16.
            aesCryptoServiceProvider = new AesCryptoServiceProvider
                 {
                     Key = Convert.FromBase64String(KEY),
                     IV = Convert.FromBase64String(IV),
                     Padding = PaddingMode.Zeros
                 };
        }

        public byte[] Encrypt(string data)
        {
            ICryptoTransform cryptoTransform = null;
            try
            {
                cryptoTransform = aesCryptoServiceProvider.CreateEncryptor();
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
                    {
                        using (var writer = new StreamWriter(cryptoStream) {AutoFlush = true}) // dispose wraped stream
                        {
                            // A null argument fails here, and the catch below turns that failure
                            // into an ArgumentException like any other.
                            writer.Write(data.Trim());
                            cryptoStream.Flush();
                            // FlushFinalBlock writes the padded last block into the memory stream.
                            // Without it, the ToArray call below would return the output short of
                            // its final block.
                            cryptoStream.FlushFinalBlock();

                            return memoryStream.ToArray();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Write.Fatal("Failed to encrypt password:", e);
                // Every failure is reported as invalid password characters, with the original
                // exception attached as the inner exception.
                throw new ArgumentException(
                    "The password for Word/Excel Report Protection contains invalid characters, their combination, or both. Please try another password.", 
                    e);
            }
            finally
            {
                if (cryptoTransform != null)
                {
                    // The transform is disposed whether encryption succeeds or throws.
                    cryptoTransform.Dispose();
                }
            }
        }
  
        public string Decrypt(byte[] data)
        {
            ICryptoTransform cryptoTransform = null;
            try
            {
                cryptoTransform = aesCryptoServiceProvider.CreateDecryptor();
                using (var memoryStream = new MemoryStream(data))
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Read))
                    {
                        using (var streamReader = new StreamReader(cryptoStream))
                        {
                            // Zero padding decodes to trailing NUL characters, which TrimEnd
                            // removes along with 0x10 characters; Trim then drops whitespace. For
                            // example, "abc" decrypts to "abc" followed by 13 NULs and comes back
                            // as "abc".
                            return streamReader.ReadToEnd().TrimEnd(new[] {(char) 0x00, (char) 0x10}).Trim();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Write.Fatal("Unexpected crypto exception:", e);
                // The failure is logged, then rethrown unchanged with its original stack trace.
                throw;
            }
            finally
            {
                if (cryptoTransform != null)
                {
                    cryptoTransform.Dispose();
                }
            }
        }
    }
}
