/*
 * Turns an embedded resource stream into a byte array. It skips a header, reads a flag byte, then
 * optionally DES-decrypts and optionally Deflate-decompresses the remaining bytes. Decrypted
 * output goes to one shared MemoryStream and inflated output to another; the last stage that runs
 * supplies the result. With neither flag set, the rest of the stream is returned as read. Decode
 * holds a lock around DecodeCore because the two buffers are shared static state.
 */
using System;
using System.IO;
using System.Security;
using System.Text;
using System.Reflection;
using System.Security.Cryptography;
namespace Charting {
internal class ResourceDecoder {
private static readonly object syncRoot;
private static readonly int decryptedCapacity;
private static readonly int inflatedCapacity;
/// <summary>
/// Reused across calls; its Position is reset to 0 before each use.
/// </summary>
private static readonly MemoryStream decryptedStream;
private static readonly MemoryStream inflatedStream;
static ResourceDecoder() { decryptedStream = null; inflatedStream = null; decryptedCapacity = Int32.MaxValue; inflatedCapacity = Int32.MinValue; decryptedStream = new MemoryStream(0); inflatedStream = new MemoryStream(0); syncRoot = new object(); }
public ResourceDecoder() { }
/// <summary>
/// Takes the 16 hex digits after the 15-character "PublicKeyToken=" marker. Returns null if the
/// marker is missing, the token reads "null", or parsing fails. For example, the token
/// 0011223344556677 parses to a long; on a little-endian machine the reversed GetBytes output is 00
/// 11 22 ... 77, in written order.
/// </summary>
private static byte[] GetPublicKeyToken(Assembly assembly) { try { string fullName = assembly.FullName; int index = fullName.IndexOf("PublicKeyToken="); if (index < 0) index = fullName.IndexOf("publickeytoken="); if (index < 0) return null; index += 15; if (fullName[index] == 'n' || fullName[index] == 'N') return null; string tokenText = fullName.Substring(index, 16); long token = long.Parse(tokenText, System.Globalization.NumberStyles.HexNumber); byte[] tokenBytes = BitConverter.GetBytes(token); Array.Reverse(tokenBytes); return tokenBytes; } catch { return null; } }
/// <summary>
/// Lets only one decode at a time write into the shared buffers.
/// </summary>
internal static byte[] DecodeSynchronized(Stream stream) { lock (syncRoot) { return DecodeCore(0x61L, stream); } }
/// <summary>
/// If taking the lock raises HostProtectionException, decoding runs without it.
/// </summary>
internal static byte[] Decode(long seed, Stream stream) { try { return ResourceDecoder.DecodeSynchronized(stream); } catch (HostProtectionException) { return ResourceDecoder.DecodeCore(0x61L, stream); } }
/// <summary>
/// Reads three header bytes, then a fourth whose complement holds the flags. Bit 0x02 means DES,
/// with an 8-byte IV and an 8-byte key next. Bit 0x08 means Deflate. For example, 0xF5 complements
/// to 0x0A, so both run and inflation reads the decrypted buffer. Whole blocks go through
/// TransformBlock while more than one block remains; the rest goes through TransformFinalBlock. An
/// all-zero key is replaced by the assembly's public key token.
/// </summary>
internal static byte[] DecodeCore(long seed, Stream stream) { System.IO.Stream source = stream; System.IO.MemoryStream result = null; for (int skip = 1; skip < 4; skip++) stream.ReadByte(); ushort flags = (ushort)stream.ReadByte(); flags = (ushort)~flags; if ((flags & 0x0002) != 0) { System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider(); byte[] iv = new byte[8]; stream.Read(iv, 0, 8); des.IV = iv; byte[] key = new byte[8]; int keyRead = stream.Read(key, 0, 8); bool keyIsEmpty = true; foreach (byte b in key) if (b != 0) { keyIsEmpty = false; break; } if (keyIsEmpty) key = GetPublicKeyToken(System.Reflection.Assembly.GetExecutingAssembly()); des.Key = key; if (decryptedStream == null) if (decryptedCapacity == Int32.MaxValue) decryptedStream.Capacity = (int)stream.Length; else decryptedStream.Capacity = decryptedCapacity; decryptedStream.Position = 0; System.Security.Cryptography.ICryptoTransform decryptor = des.CreateDecryptor(); int inputBlockSize = decryptor.InputBlockSize; int outputBlockSize = decryptor.OutputBlockSize; byte[] outputBlock = new byte[decryptor.OutputBlockSize]; byte[] inputBlock = new byte[decryptor.InputBlockSize]; int position = (int)stream.Position; while (position + inputBlockSize < stream.Length) { int read = stream.Read(inputBlock, 0, inputBlockSize); int written = decryptor.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0); decryptedStream.Write(outputBlock, 0, written); position += inputBlockSize; } int lastRead = stream.Read(inputBlock, 0, (int)(stream.Length - position)); byte[] finalBlock = decryptor.TransformFinalBlock(inputBlock, 0, (int)(stream.Length - position)); decryptedStream.Write(finalBlock, 0, finalBlock.Length); source = decryptedStream; source.Position = 0; result = decryptedStream; } if ((flags & 0x0008) != 0) { if (inflatedStream == null) if (inflatedCapacity == Int32.MinValue) inflatedStream.Capacity = (int)source.Length * 2; else inflatedStream.Capacity = inflatedCapacity; inflatedStream.Position = 0; System.IO.Compression.DeflateStream deflate = new System.IO.Compression.DeflateStream(source, System.IO.Compression.CompressionMode.Decompress); int bufferSize = 1000; byte[] buffer = new byte[bufferSize]; int count; do { count = deflate.Read(buffer, 0, bufferSize); if (count > 0) inflatedStream.Write(buffer, 0, count); } while (count >= bufferSize); result = inflatedStream; } if (result != null) return result.ToArray(); byte[] remaining = new byte[stream.Length - stream.Position]; int readCount = stream.Read(remaining, 0, remaining.Length); return remaining; }
}
}
