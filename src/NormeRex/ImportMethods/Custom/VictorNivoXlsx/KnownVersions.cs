/*
 * Named System.Version constants for two legacy and five newer format versions.
 */
using System;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    internal static class KnownVersions
    {
        public static readonly Version LegacyVersion3119 = new Version(3,1,1,9);
        public static readonly Version LegacyVersion3059 = new Version(3,0,5,9);
        /// <summary>
        /// Three-part versions leave Revision at -1, so under Version comparison 2.0.2 sorts below
        /// 2.0.2.0.
        /// </summary>
        public static readonly Version NewVersion202 = new Version(2,0,2);
        public static readonly Version NewVersion250 = new Version(2,5,0);
        public static readonly Version NewVersion4432 = new Version(4,4,32,0);
        public static readonly Version NewVersion450 = new Version(4,5,0);
        public static readonly Version NewVersion510 = new Version(5,1,0);
    }
}
