/*
 * Decodes a second embedded resource the same way as EmbeddedBlobReader, then returns strings
 * stored in it at given byte offsets.
 */
using System;
using System.Text;
namespace Charting {
internal class EmbeddedStringReader {
internal static readonly byte[] Blob;
static EmbeddedStringReader() { if (Blob == null) { string resourceName = "WG1sVG9FeGNlbCQ="; byte[] nameBytes = Convert.FromBase64String(resourceName); resourceName = Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length); System.IO.Stream stream = System.Reflection.Assembly .GetExecutingAssembly().GetManifestResourceStream(resourceName); Blob = ResourceDecoder.Decode(0x61L, stream); } }
/// <summary>
/// Uses the same one-, two- or four-byte length prefix as CopyPackedBytes. The length counts bytes
/// of UTF-16 little-endian text, so 6 means three characters. A zero length returns string.Empty.
/// Results are interned, so equal strings read from different offsets share one instance.
/// </summary>
internal static string ReadString(int offset) { int length = 0; if ((EmbeddedStringReader.Blob[offset] & 0x80) == 0) { length = EmbeddedStringReader.Blob[offset]; offset++; } else if ((EmbeddedStringReader.Blob[offset] & 0x40) == 0) { length = (EmbeddedStringReader.Blob[offset] & ~0x80) << 8; length |= EmbeddedStringReader.Blob[offset + 1]; offset += 2; } else { length = (EmbeddedStringReader.Blob[offset] & ~0xc0) << 24; length |= EmbeddedStringReader.Blob[offset + 1] << 16; length |= EmbeddedStringReader.Blob[offset + 2] << 8; length |= EmbeddedStringReader.Blob[offset + 3]; offset += 4; } if (length < 1) return string.Empty; string text = Encoding.Unicode.GetString(EmbeddedStringReader.Blob, offset, length); return string.Intern(text); }
}
}
