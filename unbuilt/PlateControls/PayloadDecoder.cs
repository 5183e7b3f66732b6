/*
 * Turns a stream into bytes by reading a small header, then optionally DES-decrypting and then
 * inflating the rest, as chosen by flag bits in that header. Decode does the work and reuses two
 * static MemoryStreams as output buffers across calls. That shared state is why DecodeSynchronized
 * holds a lock around Decode. DecodeWithFallback tries the locked path first and calls Decode
 * directly if a HostProtectionException is thrown. When no flag is set, the remaining stream bytes
 * are returned unchanged.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace PlateControls
{
    internal class PayloadDecoder
    {
        /// <summary>
        /// Lock object shared by every caller of DecodeSynchronized, guarding the static zipStream
        /// and decryptStream buffers.
        /// </summary>
        private static readonly object SyncRoot;

        static PayloadDecoder()
        {
            zipStream     = null;
            decryptStream = null;
            // The extreme values serve as sentinels: Decode compares zipMult with int.MinValue and
            // decompMult with int.MaxValue to choose how buffer capacity is set.
            zipMult       = -2147483648;
            decompMult    = 2147483647;
            zipStream     = new MemoryStream(0);
            decryptStream = new MemoryStream(0);
            SyncRoot      = new object();
        }

        public PayloadDecoder()
        {
        }

        private static string GetNameOfAssembly(Assembly asm)
        {
            var name = asm.FullName;
            var num  = name.IndexOf(',');
            if (num >= 0)
            {
                name = name.Substring(0, num);
            }
            return name;
        }

        /// <summary>
        /// Turns the 16 hex digits after "PublicKeyToken=" into eight bytes in written order, for
        /// example "0123456789abcdef" gives 01 23 45 67 89 AB CD EF. Returns null for "null", for
        /// an unsigned name, or when parsing fails.
        /// </summary>
        private static byte[] GetDecryptionKey(Assembly assem)
        {
            byte[] result;
            try
            {
                var fullName = assem.FullName;
                var num      = fullName.IndexOf("PublicKeyToken=");
                if (num < 0)
                {
                    num = fullName.IndexOf("publickeytoken=");
                }
                if (num < 0)
                {
                    result = null;
                }
                else
                {
                    // 15 is the length of "PublicKeyToken=", so num now indexes the token's first
                    // character.
                    num += 15;
                    if (fullName[num] == 'n' || fullName[num] == 'N')
                    {
                        result = null;
                    }
                    else
                    {
                        var         s  = fullName.Substring(num, 16);
                        var         v  = long.Parse(s, NumberStyles.HexNumber);
                        var         bs = BitConverter.GetBytes(v);
                        // BitConverter produces little-endian bytes on common platforms, and
                        // reversing them restores the order the digits were written in.
                        Array.Reverse(bs);
                        result = bs;
                    }
                }
            }
            catch
            {
                result = null;
            }
            return result;
        }

        internal static byte[] DecodeSynchronized(Stream compressedStream)
        {
            object syncRoot;
            Monitor.Enter(syncRoot = SyncRoot);
            byte[] result;
            try
            {
                result = Decode(97L, compressedStream);
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
            return result;
        }

        internal static byte[] DecodeWithFallback(long SecretKey, Stream compressedStream)
        {
            byte[] result;
            try
            {
                result = DecodeSynchronized(compressedStream);
            }
            catch (HostProtectionException)
            {
                // Repeats the decode without the lock, on the same stream at whatever position the
                // failed attempt left it.
                result = Decode(97L, compressedStream);
            }
            return result;
        }

        internal static byte[] Decode(long SecretKey, Stream compressedStream2)
        {
            Stream stream = compressedStream2;
            MemoryStream memoryStream = null;
            // Skips the first three header bytes; only the fourth carries flags.
            for (int j = 1; j < 4; j++)
            {
                int num = compressedStream2.ReadByte();
            }
            var num2 = (ushort)compressedStream2.ReadByte();
            // The flag byte is stored inverted. 0xF5 becomes 0x0A, which sets both bit 2
            // (encrypted) and bit 8 (compressed). At end of stream ReadByte gives -1, which
            // inverts to 0, so no flag is set.
            num2 = (ushort)~num2;
            if ((num2 & 2) != 0)
            {
                var descryptionCryptoServiceProvider = new DESCryptoServiceProvider();
                var array = new byte[8];
                // Header layout when encrypted: an 8-byte IV followed by an 8-byte key.
                var num3 = compressedStream2.Read(array, 0, 8);
                descryptionCryptoServiceProvider.IV = array;
                var array2 = new byte[8];
                var num4 = compressedStream2.Read(array2, 0, 8);
                var flag = true;
                var array3 = array2;
                for (var j = 0; j < array3.Length; j++)
                {
                    var b = array3[j];
                    if (b != 0)
                    {
                        flag = false;
                        break;
                    }
                }
                // An all-zero stored key means the key comes from the executing assembly's public
                // key token instead.
                if (flag)
                {
                    array2 = GetDecryptionKey(Assembly.GetExecutingAssembly());
                }
                descryptionCryptoServiceProvider.Key = array2;
                if (decryptStream == null)
                {
                    if (decompMult == 2147483647)
                    {
                        decryptStream.Capacity = (int)compressedStream2.Length;
                    }
                    else
                    {
                        decryptStream.Capacity = decompMult;
                    }
                }
                decryptStream.Position = 0L;
                var cryptoTransform = descryptionCryptoServiceProvider.CreateDecryptor();
                var inputBlockSize2 = cryptoTransform.InputBlockSize;
                var outputBlockSize = cryptoTransform.OutputBlockSize;
                var array4 = new byte[cryptoTransform.OutputBlockSize];
                var array5 = new byte[cryptoTransform.InputBlockSize];
                var num5 = (int)compressedStream2.Position;
                // Whole blocks go through TransformBlock only while more than one block remains.
                // With the data starting at 20 and a length of 44, blocks at 20 and 28 are
                // transformed, and the last 8 bytes always go to TransformFinalBlock so padding is
                // handled there.
                while (num5 + inputBlockSize2 < compressedStream2.Length)
                {
                    compressedStream2.Read(array5, 0, inputBlockSize2);
                    var num6 = cryptoTransform.TransformBlock(array5, 0, inputBlockSize2, array4, 0);
                    decryptStream.Write(array4, 0, num6);
                    num5 += inputBlockSize2;
                }
                var num7 = compressedStream2.Read(array5, 0, (int)(compressedStream2.Length - num5));
                var array6 = cryptoTransform.TransformFinalBlock(array5, 0, (int)(compressedStream2.Length - num5));
                decryptStream.Write(array6, 0, array6.Length);
                // Decryption output becomes the input for the inflate step when the compressed
                // flag is also set.
                stream = decryptStream;
                stream.Position = 0L;
                memoryStream = decryptStream;
            }
            if ((num2 & 8) != 0)
            {
                if (zipStream == null)
                {
                    if (zipMult == -2147483648)
                    {
                        zipStream.Capacity = (int)stream.Length * 2;
                    }
                    else
                    {
                        zipStream.Capacity = zipMult;
                    }
                }
                zipStream.Position = 0L;
                var inflatorStream = new DeflateStream(stream, CompressionMode.Decompress);
                // Inflates in 1000-byte chunks and stops at the first read that returns fewer
                // bytes than a full chunk.
                var num8 = 1000;
                var array7 = new byte[num8];
                int num9;
                do
                {
                    num9 = inflatorStream.Read(array7, 0, num8);
                    if (num9 > 0)
                    {
                        zipStream.Write(array7, 0, num9);
                    }
                }
                while (num9 >= num8);
                memoryStream = zipStream;
            }
            if (memoryStream != null)
            {
                return memoryStream.ToArray();
            }
            var array8 = new byte[compressedStream2.Length - compressedStream2.Position];
            var num10 = compressedStream2.Read(array8, 0, array8.Length);
            return array8;
        }

        private static MemoryStream zipStream;

        private static MemoryStream decryptStream;

        private static int decompMult;

        private static int zipMult;
    }
}
