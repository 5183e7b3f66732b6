/*
 * Signs and verifies data with an RSA key pair from a PFX certificate embedded in the assembly.
 * Initialize must run first: it reads the resource, loads the certificate and stores its private
 * and public keys in static fields that every caller shares. SignData and VerifySignature check
 * both fields before each use and throw ArgumentNullException if Initialize has not run. The
 * string overloads encode text as UTF-16 first, and signing and verifying both hash with SHA-1.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using NormeRex.DataCertification.Common.Exceptions;
using NormeRex.DataCertification.Logging;

namespace NormeRex.DataCertification.Common.Cryptography
{
    public class DigitalSignature
    {
        /// <summary>
        /// The declaring type is captured once through reflection and passed to Log.For for every
        /// log entry.
        /// </summary>
        private static readonly Type LocalClassType = MethodBase.GetCurrentMethod().DeclaringType;

        private static RSACryptoServiceProvider _cryptoServicePrivateKey;
        private static RSACryptoServiceProvider _cryptoServicePublicKey;

        public static void Initialize()
        {
            Log.For(LocalClassType).Info(@"Initialization of X509 Certificate");

            byte[] pfxKeyData = GetPfxKeyData();
            // PersistKeySet tells the platform to keep the imported key in its key store instead
            // of removing it when the certificate is released.
            X509Certificate2 certificate = new X509Certificate2(pfxKeyData, String.Empty,
                X509KeyStorageFlags.PersistKeySet);

            // The as cast yields null when a key is not an RSACryptoServiceProvider, and
            // VerifyCryptoServices then throws right away.
            _cryptoServicePrivateKey = certificate.PrivateKey as RSACryptoServiceProvider;
            _cryptoServicePublicKey = certificate.PublicKey.Key as RSACryptoServiceProvider;

            VerifyCryptoServices(_cryptoServicePrivateKey, _cryptoServicePublicKey);
        }

        public static byte[] GetSignedHash(string str)
        {
            byte[] data = ConvertStringToByteArray(str);

            return (SignData(data));
        }


        public static byte[] SignData(byte[] data)
        {
            VerifyCryptoServices(_cryptoServicePrivateKey, _cryptoServicePublicKey);

            // The data is hashed with SHA-1 and the hash is signed, so verification must also use
            // SHA-1 over the same bytes.
            byte[] signature = _cryptoServicePrivateKey.SignData(data, new SHA1Managed());

            return (signature);
        }


        public static bool VerifySignature(string str, byte[] signature)
        {
            return (VerifySignature(ConvertStringToByteArray(str), signature));
        }


        public static bool VerifySignature(byte[] data, byte[] signature)
        {
            VerifyCryptoServices(_cryptoServicePrivateKey, _cryptoServicePublicKey);

            // A signature that does not match gives false rather than an exception.
            bool verified = _cryptoServicePublicKey.VerifyData(data, new SHA1Managed(), signature);

            return (verified);
        }

        private static byte[] GetPfxKeyData()
        {
            byte[] pfxKeyData;

            using (Stream inputStream = Assembly.GetExecutingAssembly()
                .GetManifestResourceStream(Constants.ResourceNormeRexCryptKey))
            {
                if (inputStream == null)
                {
                    throw new PfxFileNotExistsException("The PFX certificate data not exists.");
                }
                else
                {
                    pfxKeyData = new byte[inputStream.Length];

                    int readBytesCount = inputStream.Read(pfxKeyData, 0, pfxKeyData.Length);
                }
            }

            return (pfxKeyData);
        }

        private static void VerifyCryptoServices(RSACryptoServiceProvider cryptoServicePrivateKey,
            RSACryptoServiceProvider cryptoServicePublicKey)
        {
            if (cryptoServicePrivateKey == null)
            {
                Log.For(LocalClassType).Info(@"Private key is not defined.");

                throw new ArgumentNullException("cryptoServicePrivateKey", @"Private key is not defined.");
            }

            if (_cryptoServicePublicKey == null)
            {
                Log.For(LocalClassType).Info(@"Public key is not defined.");

                throw new ArgumentNullException("cryptoServicePublicKey", @"Public key is not defined.");
            }
        }

        /// <summary>
        /// UTF-16 uses two bytes per character here, so "abc" becomes 6 bytes; Sha256Hash uses
        /// UTF-8 instead, so the two string paths give different bytes for the same text.
        /// </summary>
        private static byte[] ConvertStringToByteArray(string str)
        {
            return Encoding.Unicode.GetBytes(str);
        }
    }
}
