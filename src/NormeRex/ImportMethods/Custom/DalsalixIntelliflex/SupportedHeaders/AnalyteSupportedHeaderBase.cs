/*
 * Base for header definitions that carry region and reporter numbers. It rejects at construction
 * any pattern that lacks either sub-pattern, and reads both numbers from a match's named groups.
 */
using System;
using System.Text.RegularExpressions;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Utility;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.SupportedHeaders
{
    public abstract class AnalyteSupportedHeaderBase : SupportedHeaderBase
    {
        protected AnalyteSupportedHeaderBase(string recognitionPattern, bool isRequiredForCompatibility = false)
            : base(recognitionPattern, isRequiredForCompatibility)
        {
            // This is a plain substring test on the pattern text, so both Constants patterns must
            // appear in it verbatim.
            if (!recognitionPattern.Contains(Utility.Constants.RegionRegExPattern) || !recognitionPattern.Contains(Utility.Constants.ReporterRegExPattern))
            {
                throw new ArgumentException("Analyte headers must contains region and reporter regex patterns.");
            }
        }

        /// <summary>
        /// For a header matched as "R12: RP3 Mean", this returns 12.
        /// </summary>
        protected int GetRegionIndex(Match match) => int.Parse(match.Groups[Utility.Constants.RegionIndexCaptureGroupName].Value);

        protected int GetReporterIndex(Match match) => int.Parse(match.Groups[Utility.Constants.ReporterIndexCaptureGroupName].Value);
    }
}
