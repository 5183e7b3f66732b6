using System.Diagnostics;

namespace NormeRex.Desktop.Performance
{
    /// <summary>
    /// A timing session over a Stopwatch that starts when the session is created and stops when
    /// it is disposed.
    /// </summary>
    internal class StopwatchPerformanceSession : IPerformanceSession
    {
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        public long ElapsedMilliseconds => this._stopwatch.ElapsedMilliseconds;

        public void Dispose()
        {
            this._stopwatch.Stop();
        }
    }
}
