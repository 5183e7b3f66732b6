using System.Diagnostics;

namespace QuavaRia
{
    public static class DiagnosticHelpers
    {
        /// <summary>
        /// A stopwatch already running.
        /// </summary>
        public static Stopwatch GetStartedStopWatch()
        {
            return Stopwatch.StartNew();
        }

        /// <summary>
        /// The time the stopwatch has run, as text (hh:mm:ss.fffffff).
        /// </summary>
        public static string GetElapsedTime(Stopwatch stopwatch)
        {
            return stopwatch.Elapsed.ToString();
        }
    }
}
