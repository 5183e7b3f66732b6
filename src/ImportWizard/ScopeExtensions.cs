/*
 * Runs a function or action inside a performance metric started at the given level, and disposes
 * the metric when the call returns or throws.
 */
using System;

namespace ImportWizard
{
    static class ScopeExtensions
    {
        public static TResult InvokeInScope<TResult>(this PerformanceReporter reporter, Func<TResult> function, Level level)
        {
            using (reporter.StartMetric(level))
                return function();
        }

        public static void ExecuteInScope(this PerformanceReporter reporter, Action action, Level level)
        {
            using (reporter.StartMetric(level))
                action();
        }
    }
}
