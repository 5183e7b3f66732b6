/*
 * Runs the setouts import by plugging the import-target collection and the command-line source
 * resolver into the base importer hub. The public constructor takes concrete types and hands them
 * on as interfaces to a protected constructor. That lets derived types supply other
 * implementations. The launch parameters are kept only for the debug log written before import
 * starts. The hub is set with StopOnError false and FailOnInvalidSetout true. It changes the
 * notification screen text only when a measurements target is being prepared.
 */
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.DataImport;
using NormeRex.PlugIns;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Saam;
using System;

namespace ImportWizard
{
    internal class SetoutsImportTask : ImporterHubBase
    {
        private readonly ISetoutsCollection setoutsCollection;
        private readonly IImportSourceResolver importFilePathResolver;
        private readonly AnalysisLaunchParameters launchParameters;

        /// <summary>
        /// The casts only change the static type. A null argument stays null and is rejected by the
        /// protected constructor.
        /// </summary>
        public SetoutsImportTask(INotificationScreen notificationScreen, IImporterProvider importerProvider, ISaamProvider saamProvider, IAutomaticImportHandler automaticImportHandler, ILog log, ImportTargetsTask collection, CommandLineImporter resolver, AnalysisLaunchParameters launchParameters)
            : this(notificationScreen, importerProvider, saamProvider, automaticImportHandler, log, (ISetoutsCollection)collection, (IImportSourceResolver)resolver, launchParameters)
        {
        }
        protected SetoutsImportTask(INotificationScreen notificationScreen, IImporterProvider importerProvider, ISaamProvider saamProvider, IAutomaticImportHandler automaticImportHandler, ILog log, ISetoutsCollection collection, IImportSourceResolver resolver, AnalysisLaunchParameters launchParameters)
            : base(notificationScreen, importerProvider, saamProvider, automaticImportHandler, log)
        {
            // Each dependency is checked for null here, so a missing dependency fails when the
            // object is built rather than during import.
            setoutsCollection = collection ?? throw new ArgumentNullException(nameof(collection));
            importFilePathResolver = resolver ?? throw new ArgumentNullException(nameof(resolver));
            this.launchParameters = launchParameters ?? throw new ArgumentNullException(nameof(launchParameters));
        }

        protected override bool StopOnError => false;
        protected override bool FailOnInvalidSetout => true;

        protected override ISetoutsCollection SetoutsCollection
        {
            get
            {
                return setoutsCollection;
            }
        }

        protected override IImportSourceResolver ImportFilePathResolver
        {
            get
            {
                return importFilePathResolver;
            }
        }

        private AnalysisLaunchParameters LaunchParameters
        {
            get
            {
                return launchParameters;
            }
        }

        /// <summary>
        /// Only the Measurements target changes the on-screen message; every other target type
        /// passes through unchanged.
        /// </summary>
        protected override void PrepareTarget(IImportTarget target)
        {
            if (target.KnownType == ImportTargetKnownType.Measurements)
            {
                NotificationScreen.UpdateMessage("Reading raw data...");
            }
        }

        /// <summary>
        /// Each of the four logged paths matches one of the four setout providers in
        /// ImportTargetsTask, in the same order. The quotes make empty values visible, and a null
        /// path interpolates as an empty string, so it is logged as "".
        /// </summary>
        protected override void OnBeforeImport()
        {
            Log.Debug($"Perform package background instructions:", null);
            Log.Debug($"Import-raw value: \"{LaunchParameters.RawDataFilePath}\"", null);
            Log.Debug($"Import-sampleids value: \"{LaunchParameters.SampleIDsFilePath}\"", null);
            Log.Debug($"Import-containerids value: \"{LaunchParameters.ContainerIDsFilePath}\"", null);
            Log.Debug($"Import-field value: \"{LaunchParameters.FieldDataFilePath}\"", null);
        }
    }
}
