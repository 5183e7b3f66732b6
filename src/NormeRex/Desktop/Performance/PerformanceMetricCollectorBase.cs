/*
 * Adds timing on top of MetricCollector. Start asks the subclass's session provider for a session
 * and wraps it in a handle. Disposing the handle stores the session's elapsed milliseconds under
 * the given id, then disposes the session.
 */
using System;

namespace NormeRex.Desktop.Performance
{
    public abstract class PerformanceMetricCollectorBase : MetricCollector, IPerformanceMetricCollector
    {
        protected abstract IPerformanceSessionProvider PerformanceSessionProvider { get; }

        public IDisposable Start(string id)
        {
            // Derived classes must return a provider. Null stops Start before any session opens.
            if (PerformanceSessionProvider == null)
            {
                throw new InvalidOperationException("The performance session provider is not initialized.");
            }

            var session = PerformanceSessionProvider.StartSession();
            return new MetricHandle(this, session, id);
        }

        private class MetricHandle : IDisposable
        {
            private readonly IMetricCollector _collector;
            private readonly IPerformanceSession _session;
            private readonly string _id;

            public MetricHandle(IMetricCollector collector, IPerformanceSession session, string id)
            {
                this._collector = collector ?? throw new ArgumentNullException(nameof(collector));
                this._session = session ?? throw new ArgumentNullException(nameof(session));
                // The id is not checked here. SetMetricValue rejects an empty id only at Dispose.
                this._id = id;
            }

            public void Dispose()
            {
                // Read first so the value comes from the live session before it is disposed.
                // Disposing a handle twice records the metric again.
                var value = this._session.ElapsedMilliseconds;
                this._collector.SetMetricValue(this._id, value);

                this._session.Dispose();
            }
        }
    }
}
