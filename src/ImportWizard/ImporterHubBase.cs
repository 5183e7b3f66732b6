/*
 * Runs automatic import over every setout from the subclass's collection and reports overall
 * success. For each setout it validates it, resolves its source, creates an importer, lets the
 * subclass prepare the target, and performs the import. The result then goes to the automatic
 * import handler, whose rejection marks failure and may stop the loop. Subclasses decide whether
 * errors stop the run and whether invalid setouts count as failure. The success flag lives in a
 * field for the length of one Import call, so calls must not overlap on one instance.
 */
using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.DataImport;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Saam;
using System;
using System.Collections.Generic;

#nullable enable

namespace ImportWizard
{
    internal abstract class ImporterHubBase : IImporterHub
    {
        private readonly INotificationScreen _notificationScreen;
        private readonly IImporterProvider _importerProvider;
        private readonly ISaamProvider _saamProvider;
        private readonly IAutomaticImportHandler _automaticImportResultManager;
        private readonly ILog _log;
        /// <summary>
        /// True while an Import call has met no failure; false between calls.
        /// </summary>
        private bool _succeeded;

        protected abstract bool StopOnError { get; }

        protected abstract bool FailOnInvalidSetout { get; }

        protected abstract ISetoutsCollection SetoutsCollection { get; }

        protected abstract IImportSourceResolver ImportFilePathResolver { get; }

        protected abstract void PrepareTarget(IImportTarget target);

        protected ImporterHubBase(INotificationScreen notificationScreen, IImporterProvider importerProvider, ISaamProvider saamProvider, IAutomaticImportHandler automaticImportResultManager, ILog log)
        {
            INotificationScreen checkedNotificationScreen = notificationScreen;
            if (notificationScreen == null)
            {
                throw new ArgumentNullException(nameof(notificationScreen));

            };
            _notificationScreen = checkedNotificationScreen;
            _importerProvider = importerProvider ?? throw new ArgumentNullException(nameof(importerProvider));
            _saamProvider = saamProvider ?? throw new ArgumentNullException(nameof(saamProvider));
            _automaticImportResultManager = automaticImportResultManager ?? throw new ArgumentNullException(nameof(automaticImportResultManager));
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        protected INotificationScreen NotificationScreen => _notificationScreen;

        private IImporterProvider ImporterProvider => _importerProvider;

        private ISaamProvider SaamProvider => _saamProvider;

        private IAutomaticImportHandler AutomaticImportResultManager => _automaticImportResultManager;

        protected ILog Log => _log;

        public ImportSummary Import()
        {
            try
            {
                // Starts out true; only invalid setouts and rejected results can clear it.
                _succeeded = true;
                ImportAll();
                return new ImportSummary(_succeeded);
            }
            finally
            {
                // Runs after the summary is built, so the returned value is unaffected, and the
                // flag is false again even if ImportAll throws.
                _succeeded = false;
            }
        }

        private void ImportAll()
        {
            // Subclass hook that runs once, before the first setout is enumerated.
            OnBeforeImport();
            using IEnumerator<ImportSetout> enumerator = SetoutsCollection.Enumerate().GetEnumerator();
            while (enumerator.MoveNext())
            {
                // Short-circuits, so an invalid setout is never resolved or imported. A setout
                // whose source cannot be resolved is skipped without touching the success flag.
                if (!ValidateSetout(enumerator.Current)
                    || !TryImport(enumerator.Current, out AutomaticImportResult? importResult))
                {
                    continue;
                }

                if (!AutomaticImportResultManager.Accept(importResult))
                {
                    _succeeded = false;
                    // With StopOnError false, a rejected result is recorded and the remaining
                    // setouts still run.
                    if (StopOnError)
                    {
                        break;
                    }
                }
            }
        }

        private bool ValidateSetout(ImportSetout setout)
        {
            if (setout.IsValid)
            {
                return true;
            }

            ReportInvalidSetout(setout);
            // This combines with the current flag, so an invalid setout with FailOnInvalidSetout
            // false keeps any earlier rejection.
            _succeeded = _succeeded && !FailOnInvalidSetout;
            return false;
        }

        private bool TryImport(ImportSetout setout, out AutomaticImportResult? importResult)
        {
            importResult = null;
            // A resolution failure returns before an importer is created or the target is
            // prepared.
            if (!ImportFilePathResolver.TryResolveSource(setout, out NormeRex.PlugIns.DataImport.ImportSource source))
            {
                return false;
            }

            IImporter importer = ImporterProvider.CreateImporter(setout);
            // The target is prepared after the importer exists and before the import runs against
            // it.
            PrepareTarget(setout.ImportTarget);
            importResult = importer.PerformImport(setout, source);
            return true;
        }

        protected virtual void OnBeforeImport()
        {
        }

        private void ReportInvalidSetout(ImportSetout setout)
        {
            Log.Error(setout.ErrorMessage, LastExceptionHolder.LastException);
            // A fresh Guid per call gives each invalid setout its own error entry.
            SaamProvider.Display(Guid.NewGuid(), SaamMessageType.Error, true, false, setout.ErrorMessage);
        }
    }
}
