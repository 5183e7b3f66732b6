/*
 * Adds a HasFlag extension method to Enum.
 */
using System;
using Charting;
namespace XmlToExcel {
public static class EnumExt {
/// <summary>
/// The two null checks compare against integers read from the embedded blob, and error messages
/// come from the embedded strings. After those checks, HasFlag returns true when every bit of value
/// is set in variable: 0b0110 with 0b0100 gives true.
/// </summary>
public static bool HasFlag(this Enum variable, Enum value) { if ((variable == null ? 1 : 0) != Charting.EmbeddedBlobReader.ReadInt32(0x6D8)) return Charting.EmbeddedBlobReader.ReadInt32(0x6DC) != 0; if ((value == null ? 1 : 0) != Charting.EmbeddedBlobReader.ReadInt32(0x6E0)) throw new ArgumentNullException(Charting.EmbeddedStringReader.ReadString(0x631)); if (!Enum.IsDefined(variable.GetType(), value)) { throw new ArgumentException(string.Format(Charting.EmbeddedStringReader.ReadString(0x63C), value.GetType(), variable.GetType())); } ulong b = Convert.ToUInt64(value); return ( Convert.ToUInt64(variable) & b) == b; }
}
}
