/*
 * Immutable bundle of what Parser extracted from one file; every member except CRC must be
 * non-null, and CRC stays null when the file has no checksum line.
 */
using NormeRex.Data;
using System;

namespace NormeRex.ImportMethods.Custom.Dalsalixxponent
{
    internal class ParseResult
    {
        /// <summary>
        /// Every line as read, including the CRC region, so FileIntegrityValidator can rebuild the
        /// checksummed text.
        /// </summary>
        public string[] Lines { get; }
        public SupportedMeasurements SupportedMeasurements { get; }
        public PlateDimensions SupportedPlateDimensions { get; }
        public RawMatrix MedianMatrix { get; }
        public string[] AnalyteNames { get; }
        /// <summary>
        /// Text after the "CRC32: " prefix, compared as-is with the computed uppercase hex value.
        /// </summary>
        public string CRC { get; }
        public ParseResult(string[] lines, SupportedMeasurements supportedMeasurements, PlateDimensions supportedPlateDimensions, string[] analyteNames, RawMatrix medianMatrix, string crc = null)
        {
            Lines = lines ?? throw new System.ArgumentNullException(nameof(lines));
            SupportedMeasurements = supportedMeasurements ?? throw new System.ArgumentNullException(nameof(supportedMeasurements));
            SupportedPlateDimensions = supportedPlateDimensions ?? throw new System.ArgumentNullException(nameof(supportedPlateDimensions));
            AnalyteNames = analyteNames ?? throw new System.ArgumentNullException(nameof(analyteNames));
            MedianMatrix = medianMatrix ?? throw new System.ArgumentNullException(nameof(medianMatrix));
            CRC = crc;
        }
    }
}
