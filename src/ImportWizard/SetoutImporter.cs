/*
 * Configures the import hub base for interactive import by giving it a setouts collection for the
 * setups and a resolver for the sources. The public constructor takes the concrete planner and
 * file path resolver and passes them on as their interfaces, while the protected one accepts any
 * implementations. The overrides make the hub stop on error and not fail on an invalid setup. They
 * also show a progress message naming a target when it is prepared.
 */
#pragma warning disable 1591

namespace ImportWizard
{
    using System;
    using NormeRex.Desktop.Controls;
    using NormeRex.Desktop.DataImport;
    using NormeRex.PlugIns.Logging;
    using NormeRex.PlugIns.Saam;

    class SetoutImporter : ImporterHubBase
    {
        private readonly ISetoutsCollection setoutsCollection;
        private readonly IImportSourceResolver importFilePathResolver;

        public SetoutImporter(INotificationScreen notificationScreen, IImporterProvider importerProvider, ISaamProvider saamProvider, IAutomaticImportHandler automaticImportHandler, ILog log, ImportTargetPlanner setup, FilePathResolver filePathResolver) : this(notificationScreen, importerProvider, saamProvider, automaticImportHandler, log, (ISetoutsCollection)setup, (IImportSourceResolver)filePathResolver)
        {
        }

        /// <summary>
        /// Both arguments are required; a null throws ArgumentNullException, after the base
        /// constructor has already run.
        /// </summary>
        protected SetoutImporter(INotificationScreen notificationScreen, IImporterProvider importerProvider, ISaamProvider saamProvider, IAutomaticImportHandler automaticImportHandler, ILog log, ISetoutsCollection setoutsCollection, IImportSourceResolver importFilePathResolver) : base(notificationScreen, importerProvider, saamProvider, automaticImportHandler, log)
        {
            if (setoutsCollection == null)
                throw new ArgumentNullException("setoutsCollection");

            this.setoutsCollection = setoutsCollection;
            this.importFilePathResolver = importFilePathResolver ?? throw new ArgumentNullException(nameof(importFilePathResolver));
        }

        protected override bool StopOnError
        {
            get { return true; }
        }

        protected override bool FailOnInvalidSetout
        {
            get { return false; }
        }

        protected override ISetoutsCollection SetoutsCollection
        {
            get { return setoutsCollection; }
        }

        protected override IImportSourceResolver ImportFilePathResolver
        {
            get { return importFilePathResolver; }
        }

        /// <summary>
        /// Only updates the notification screen message and leaves the target itself untouched.
        /// </summary>
        protected override void PrepareTarget(IImportTarget importTarget)
        {
            NotificationScreen.UpdateMessage("Importing data for " + importTarget.ImportTargetName + "...");
        }
    }
}
