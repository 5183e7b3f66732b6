/*
 * Raises version-related warnings for a matrix transform analysis through the supplied provider.
 * The constructor builds the version-tagged notices once, and Notify walks them in order, running
 * each notice's action until a version check stops it. The only notice warns when any transform is
 * a scan flag transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ImportWizard;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Saam;

namespace NormeRex.Desktop.Analysis
{
    public class AnalysisVersionUpdatesNotifier
    {
        private readonly ISaamProvider SaamProvider;
        private readonly Version PackageVersion;
        private readonly MatrixTransformAnalysis MatrixTransformAnalysis;
        private readonly IReadOnlyList<UpdateNotice> Notifiers;

        public AnalysisVersionUpdatesNotifier(ISaamProvider saamProvider, Version packageVersion, MatrixTransformAnalysis mta)
        {
            SaamProvider = saamProvider ?? throw new ArgumentNullException(nameof(saamProvider));
            PackageVersion = packageVersion ?? throw new ArgumentNullException(nameof(packageVersion));
            MatrixTransformAnalysis = mta ?? throw new ArgumentNullException(nameof(mta));

            // Built once here, so Notify reuses the same notices instead of re-running the
            // iterator on each call.
            Notifiers = EnumerateNotifiers().ToArray();
        }

        public void Notify()
        {
            foreach (var notifier in Notifiers)
            {
                // The first notice for which IsAtMost is true ends the whole loop, so notices
                // later in the list are skipped, which makes the list order significant.
                if (VersionAtMostComparer.IsAtMost(notifier.Version, PackageVersion))
                {
                    return;
                }

                notifier.NotifyAction();
            }
        }

        IEnumerable<UpdateNotice> EnumerateNotifiers()
        {
            yield return new UpdateNotice(new Version(10, 0, 0, 0), Notify_10_0_0_0);
        }

        void Notify_10_0_0_0()
        {
            // A null Transforms or Transform collapses to false, so a missing transform list shows
            // no warning.
            bool ScanFlagExpressionUsesX = MatrixTransformAnalysis.Transforms?.Transform?.Any(t => t.ClassName == ClassName.ScanFlag) ?? false;

            if (ScanFlagExpressionUsesX)
            {
                SaamProvider.Display(Guid.NewGuid(),
                                     SaamMessageType.Warning,
                                     true,
                                     false,
                                     $"Scan Flag expression usage has changed in R10, please update Scan Flag expression to replace use of reference x with z.");
            }
        }
    }
}
