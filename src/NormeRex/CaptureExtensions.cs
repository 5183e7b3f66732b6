using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace NormeRex
{
    /// <summary>
    /// The captures of a group, in the order they were matched.
    /// </summary>
    internal static class CaptureExtensions
    {
        public static IEnumerable<Capture> GetCaptures(this CaptureCollection captures)
        {
            return captures.Cast<Capture>();
        }
    }
}
