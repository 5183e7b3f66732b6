using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace QuavaRia
{
    /// <summary>
    /// Encryption Helpers.
    /// </summary>
    public class EncryptionHelpers
    {
        /// <summary>
        /// Every member is static, so this instance constructor creates an object with no state of
        /// its own.
        /// </summary>
        public EncryptionHelpers()
        {
        }
        
        /// <summary>
        /// Used by the one-argument overloads. Its 32 bytes give AES a 256-bit key.
        /// </summary>
        private static readonly byte[] sDefaultKey = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }; //secret key placeholder
        /// <summary>
        /// 16 bytes, which is the 128-bit block size that RijndaelManaged uses by default.
        /// </summary>
        private static readonly byte[] sDefaultIV = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }; //IV placeholder

        /// <summary>
        /// Guards setting the shared key and IV together with their use.
        /// </summary>
        private static readonly object sCryptoLock = new object();

        /// <summary>
        /// Encrypts a string with the default key and IV.
        /// </summary>
        public static string EncryptString(string s)
        {
            // Text made here can only be read back with DecryptString(string) or with the same key
            // and IV passed in by hand.
            return EncryptString(s, sDefaultKey, sDefaultIV);
        }

        /// <summary>
        /// Decrypts a string with the default key and IV.
        /// </summary>
        public static string DecryptString(string s)
        {
            // Works only on text that EncryptString(string) produced, or that was encrypted with
            // this same key and IV.
            return DecryptString(s, sDefaultKey, sDefaultIV);
        }

        /// <summary>
        /// Encrypts a string with the given key and IV.
        /// </summary>
        public static string EncryptString(string s, byte[] key, byte[] IV)
        {
            // The key and IV are stored in static fields of CryptoString and stay there after the
            // call. Any later call to CryptoString.Encrypt or Decrypt on its own will reuse them.
            lock (sCryptoLock)
            {
                CryptoString.Key = key;
                CryptoString.IV = IV;
                return CryptoString.Encrypt(s);
            }
        }

        /// <summary>
        /// Decrypts a string with the given key and IV.
        /// </summary>
        public static string DecryptString(string s, byte[] key, byte[] IV)
        {
            // The key and IV must match the ones used to encrypt. Otherwise Decrypt fails on
            // padding or returns unreadable text.
            lock (sCryptoLock)
            {
                CryptoString.Key = key;
                CryptoString.IV = IV;
                return CryptoString.Decrypt(s);
            }
        }

        /// <summary>
        /// Static holder of the key and IV used for Rijndael encryption.
        /// </summary>
        public sealed class CryptoString
        {
            /// <summary>
            /// This constructor is made private to prevent instantiation.
            /// </summary>
            private CryptoString() { }
            /// <summary>
            /// Field to hold the Key property for the CryptoString class
            /// </summary>
            private static byte[] m_key = null;
            /// <summary>
            /// Field to hold the IV property for the CryptoString class
            /// </summary>
            private static byte[] m_IV = null;

            /// <summary>
            /// The secret Key use for encrypt and decrypt.
            /// </summary>
            public static byte[] Key
            {   // the getter and setter for the Key property
                // Returns the stored array itself, not a copy, so a caller who changes it changes
                // the key used by later calls.
                get { return m_key; }
                set { m_key = value; }
            }

            /// <summary>
            /// The secret IV use to salt the Key.
            /// </summary>
            public static byte[] IV
            {   // the getter and setter for the IV property
                // Same sharing as Key: this is one static IV for the whole process.
                get { return m_IV; }
                set { m_IV = value; }
            }

            /// <summary>
            /// Runs only from Encrypt. If no key has been set, it makes a random 256-bit key and
            /// stores it so that a later Decrypt can use it. Decrypt never generates a key.
            /// </summary>
            private static void KeyPreparer(RijndaelManaged algorithm)
            {
                if (m_key == null)
                {   // check whether a secret key has already been chosen
                    algorithm.KeySize = 256;            // set the algorithm key size to 256 bits
                    algorithm.GenerateKey();            // randomly generate a new Key
                    m_key = algorithm.Key;              // set the property to the new generated key
                }
            }
            /// <summary>
            /// Makes a random IV only when none has been set. The stored value is then reused by
            /// every later Encrypt and Decrypt.
            /// </summary>
            private static void IVPreparer(RijndaelManaged algorithm)
            {
                if (m_IV == null)
                {   // check whether an IV has already been chosen
                    algorithm.GenerateIV();             // randomly generate a new IV
                    m_IV = algorithm.IV;                // set the property to the new generated IV
                }
            }

            /// <summary>
            /// Encrypt use Rijndael(AES) crytpographic algorithm
            /// </summary>
            public static string Encrypt(string originalStr)
            {
                string encryptedStr;
                byte[] encryptedBytes = new byte[0];
                byte[] toBeEncryptedBytes = Encoding.UTF8.GetBytes(originalStr);
                MemoryStream memStream = new MemoryStream(toBeEncryptedBytes.Length);
                RijndaelManaged algorithm = new RijndaelManaged();

                // This must run before the null check below. When no key is set, it fills one in,
                // so Encrypt never throws here for a missing key.
                KeyPreparer(algorithm);                 // make sure the algorithm Key property is set
                IVPreparer(algorithm);                  // make sure the algorithm IV property is set

                if (m_key == null || m_IV == null)
                {
                    throw new NullReferenceException("Key or IV is null!");
                }

                // Copies are passed so the transform never holds the stored arrays themselves.
                ICryptoTransform encryptor = algorithm.CreateEncryptor(
                    (byte[])m_key.Clone(),  // pass in a copy of the private Key
                    (byte[])m_IV.Clone());  // pass in a copy of the private IV

                // create a new CryptoStream to stream and encrypt the data
                // passed in over the memory stream
                CryptoStream encryptStream = new CryptoStream(memStream,
                        encryptor, CryptoStreamMode.Write);

                // write all the string bytes of the plain text data
                // over the CryptoStream object to encrypt them
                encryptStream.Write(toBeEncryptedBytes, 0, toBeEncryptedBytes.Length);
                // Writes the last block with its padding. Without this call the output is short
                // and cannot be decrypted.
                encryptStream.FlushFinalBlock();        // flush and check for any remaining bytes

                // With padding the output is rounded up to whole 16-byte blocks. For example, 5
                // plain bytes give 16 encrypted bytes, and 16 plain bytes give 32.
                encryptedBytes = memStream.ToArray();     // copy the encrypted bytes over

                // clean up the streams and the object with
                // memory sensitive crytpographic data in it
                memStream.Close();
                encryptStream.Close();
                encryptor.Dispose();
                algorithm.Clear();

                // convert the encrypted bytes to a Base64 string
                encryptedStr = Convert.ToBase64String(encryptedBytes);
                // Base64 makes 4 characters for every 3 bytes. 16 bytes of ciphertext become a
                // 24-character string.
                return encryptedStr;
            }

            /// <summary>
            /// Decrypt use Rijndael(AES) crytpographic algorithm.
            /// </summary>
            public static string Decrypt(string encryptedStr)
            {
                // Throws FormatException if the input is not valid Base64.
                byte[] encryptedBytes = Convert.FromBase64String(encryptedStr);
                // The plain text is never longer than the ciphertext, so this size is enough.
                // Bytes that are not filled stay zero.
                byte[] fromBeEncryptedBytes = new byte[encryptedBytes.Length];
                RijndaelManaged algorithm = new RijndaelManaged();
                MemoryStream memStream = new MemoryStream(encryptedBytes);

                // make sure the Key property is set before trying to decrypt
                if (m_key == null || m_IV == null)
                {
                    // Unlike Encrypt, this path never makes a key, so a key and IV must have been
                    // set or produced by an earlier Encrypt.
                    throw new NullReferenceException("Key or IV is null!");
                }

                ICryptoTransform decryptor = algorithm.CreateDecryptor(
                    (byte[])m_key.Clone(), // pass in a copy of the private Key
                    (byte[])m_IV.Clone()); // pass in a copy of the private IV

                // create the cryptographic stream wwith the data passed in
                CryptoStream decryptStream = new CryptoStream(memStream,
                    decryptor, CryptoStreamMode.Read);

                // A single Read is expected to return the whole unpadded plain text. bytesRead is
                // not used after this.
                int bytesRead = decryptStream.Read(fromBeEncryptedBytes, 0,
                    fromBeEncryptedBytes.Length);

                // clean up the streams and the instance of the algorithm
                memStream.Close();
                decryptStream.Close();
                decryptor.Dispose();
                algorithm.Clear();

                // get the plain text data string from the decrypted bytes
                string originalStr = Encoding.UTF8.GetString(fromBeEncryptedBytes);

                // Removes the zero bytes left over where the buffer is longer than the plain text.
                // For example, 16 ciphertext bytes holding "hello" leave 11 trailing zeros. Any
                // '\0' at either end of the original text is removed too.
                return originalStr.Trim('\0');
            }
        }
    }
}
