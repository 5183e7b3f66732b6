/*
 * Holds the shared file extension, the regex fragments for region and reporter numbers, and the
 * capture group names that AnalyteSupportedHeaderBase reads.
 */
namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Utility
{
    public class Constants
    {
        public const string RegionIndexCaptureGroupName = "RegionIndex";
        public const string ReporterIndexCaptureGroupName = "ReporterIndex";

        /// <summary>
        /// Matches text such as "R5:", capturing 5 in RegionIndex.
        /// </summary>
        public static readonly string RegionRegExPattern = $@"R(?<{RegionIndexCaptureGroupName}>(\d+))\:";
        public static readonly string ReporterRegExPattern = $@"RP(?<{ReporterIndexCaptureGroupName}>(\d+))";

        public const string FileExtension = @".csv";
    }
}
