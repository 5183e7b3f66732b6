/*
 * Converts between byte arrays and uppercase hexadecimal text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using NormeRex.DataCertification.Common.Cryptography;

namespace NormeRex.DataCertification.Common.Util
{
	public static class HexadecimalUtil
	{
		public static string HashToHexString(IEnumerable<byte> data)
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach (byte b in data)
			{
				// Two uppercase digits per byte, so {0x0A, 0xFF} becomes "0AFF" and an empty input
				// gives an empty string.
				stringBuilder.Append(b.ToString("X2"));
			}
			return stringBuilder.ToString();
		}

		public static byte[] HexStringToHash(string hex)
		{
			// Parses the pair at each even index, so "0aff" gives {0x0A, 0xFF}; an odd length
			// makes the final Substring throw.
			Func<int, byte> selector = (int index) => Convert.ToByte(hex.Substring(index, 2), 16);
			Func<int, bool> predicate = (int index) => index % 2 == 0;
			return (from index in Enumerable.Range(0, hex.Length)
					where predicate(index)
					select selector(index)).ToArray<byte>();
		}
	}
}
