/*
 * Computes a standard CRC-32 with the reflected polynomial 0xEDB88320 from a 256-entry table built
 * once per instance: the register starts at all ones, each input byte indexes the table, and the
 * final register is inverted.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.ImportMethods.Custom.Dalsalixxponent
{
    internal class Crc32Generator
    {
        private const uint ReversedGeneratorPolynomial = 0xEDB88320u;
        private uint[] ChecksumLookupTable { get; }
        public Crc32Generator()
        {
            ChecksumLookupTable = GenerateChecksumLookupTable();
        }
        public uint Get<T>(IEnumerable<T> byteStream)
        {
            uint checksumRegister = 0xFFFFFFFF;

            checksumRegister = byteStream.Aggregate(checksumRegister, ComputeHash);

            return ~checksumRegister;
        }
        private uint ComputeHash<T>(uint checksumRegister, T currentByte)
        {
            // Each element goes through Convert.ToByte, so for string input every char must have a
            // code of 255 or less, or an OverflowException is thrown.
            return ChecksumLookupTable[(checksumRegister & 0xFF) ^ Convert.ToByte(currentByte)] ^ (checksumRegister >> 8);
        }
        private uint[] GenerateChecksumLookupTable()
        {
            return Enumerable.Range(0, 256).Select(GenerateChecksumTableEntry).ToArray();
        }
        private uint GenerateChecksumTableEntry(int i)
        {
            uint tableEntry = (uint)i;

            // Eight shift steps, one for each bit of the byte value i.
            for (int j = 0; j < 8; ++j)
            {
                tableEntry = ((tableEntry & 1) != 0)
                  ? (ReversedGeneratorPolynomial ^ (tableEntry >> 1))
                  : (tableEntry >> 1);
            }
            return tableEntry;
        }
    }
}
