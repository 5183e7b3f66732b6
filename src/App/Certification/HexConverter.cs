/*
 * Converts between byte sequences and hexadecimal text, two uppercase digits per byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace App.Certification
{
	internal static class HexConverter
	{
		public static string ToHexString(IEnumerable<byte> value)
		{
			var sb = new StringBuilder();
			foreach (var b in value)
				sb.Append(b.ToString("X2"));

			return sb.ToString();
		}

		public static byte[] FromHexString(string hex)
		{
			// Each even index starts a two-character byte, so "0AFF" gives 0x0A and 0xFF; an odd
			// length makes the last Substring run past the end and throw.
			return Enumerable.Range(0, hex.Length)
				.Where(index => index % 2 == 0)
				.Select(index => Convert.ToByte(hex.Substring(index, 2), 16))
				.ToArray();
		}
	}
}
