/*
 * Loads an embedded manifest resource once, decoded through ResourceDecoder, into a shared static
 * byte array, and reads typed values out of it by byte offset. The scalar readers use BitConverter
 * at the given offset in the machine's byte order. CopyPackedBytes reads a length prefix of one,
 * two or four bytes, then copies that many bytes into a caller-supplied array.
 */
using System;
using System.Text;
namespace Charting {
internal class EmbeddedBlobReader {
internal static readonly byte[] Blob;
internal readonly int initialOffset;
/// <summary>
/// The resource name is stored as Base64 and turned into text with UTF-8 before the lookup. The
/// static constructor runs before any member is used, so every read sees the decoded array.
/// </summary>
static EmbeddedBlobReader() { if (Blob == null) { string resourceName = "WG1sVG9FeGNlbCU="; byte[] nameBytes = Convert.FromBase64String(resourceName); resourceName = Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length); System.IO.Stream stream = System.Reflection.Assembly .GetExecutingAssembly().GetManifestResourceStream(resourceName); Blob = ResourceDecoder.Decode(0x61L, stream); } }
public EmbeddedBlobReader() { }
internal static int ReadInt32(int offset)  => System.BitConverter.ToInt32(EmbeddedBlobReader.Blob, offset);
internal static long ReadInt64(int offset)  => System.BitConverter.ToInt64(EmbeddedBlobReader.Blob, offset);
internal static float ReadSingle(int offset)  => System.BitConverter.ToSingle(EmbeddedBlobReader.Blob, offset);
internal static double ReadDouble(int offset)  => System.BitConverter.ToDouble(EmbeddedBlobReader.Blob, offset);
/// <summary>
/// Length prefix rules: if the high bit is clear, one byte holds the length (0x05 gives 5). If the
/// top bits are 10, the length is 14 bits big-endian over two bytes (0x81 0x02 gives 0x0102 = 258).
/// If the top bits are 11, the length is 30 bits over four bytes. A zero length copies nothing.
/// BlockCopy counts bytes, so the destination must hold at least that many bytes.
/// </summary>
internal static void CopyPackedBytes(Array destination, int offset) { int length = 0; if ((EmbeddedBlobReader.Blob[offset] & 0x80) == 0) { length = EmbeddedBlobReader.Blob[offset]; offset++; } else if ((EmbeddedBlobReader.Blob[offset] & 0x40) == 0) { length = (EmbeddedBlobReader.Blob[offset] & ~0x80) << 8; length |= EmbeddedBlobReader.Blob[offset + 1]; offset += 2; } else { length = (EmbeddedBlobReader.Blob[offset] & ~0xc0) << 24; length |= EmbeddedBlobReader.Blob[offset + 1] << 16; length |= EmbeddedBlobReader.Blob[offset + 2] << 8; length |= EmbeddedBlobReader.Blob[offset + 3]; offset += 4; } if (length < 1) return; Buffer.BlockCopy(EmbeddedBlobReader.Blob, offset, destination, 0, length); }
}
}
