/*
 * Builds import setouts from launch parameters. Each SetoutProviderBase subclass handles one data
 * kind. It checks whether its launch flag asks for that import and looks up the matching target in
 * the import configuration, and the base class then yields a success outcome or a failure carrying
 * the subclass's error text. SetoutsCollectionBase walks a sequence of such outcomes lazily. It
 * turns invalid ones into error setouts and valid ones into setouts backed by the target's import
 * config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Import;
using NormeRex.Desktop.DataImport;
using NormeRex.PlugIns;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.Logging;

namespace ImportWizard
{
    /// <summary>
    /// Derived classes supply the outcomes to walk. They also decide whether a setout needs an
    /// import config with data before it may be produced.
    /// </summary>
    abstract class SetoutsCollectionBase : NormeRex.Desktop.DataImport.ISetoutsCollection
    {
        readonly NormeRex.PlugIns.Logging.ILog log;

        protected abstract System.Collections.Generic.IEnumerable<ImportOutcome> Attempts { get; }

        protected abstract bool RequiresImportConfig { get; }

        protected SetoutsCollectionBase(NormeRex.PlugIns.AnalysisLaunchParameters launchParameters, NormeRex.Desktop.DataImport.IImportConfigProvider importConfigProvider, NormeRex.PlugIns.Logging.ILog log)
        {
            LaunchParameters = launchParameters ?? throw new System.ArgumentNullException(nameof(launchParameters));
            ImportConfigProvider = importConfigProvider ?? throw new System.ArgumentNullException(nameof(importConfigProvider));
            this.log = log ?? throw new System.ArgumentNullException(nameof(log));
        }

        protected NormeRex.PlugIns.AnalysisLaunchParameters LaunchParameters { get; }

        protected NormeRex.Desktop.DataImport.IImportConfigProvider ImportConfigProvider { get; }

        protected NormeRex.PlugIns.Logging.ILog Log => log;

        /// <summary>
        /// Enumeration is deferred: outcomes are read one at a time as the caller iterates, and
        /// starting a new enumeration reads Attempts again. Invalid outcomes still produce an error
        /// setout, so the failure reaches the caller. Valid ones that cannot become a setout are
        /// dropped without any error setout.
        /// </summary>
        public System.Collections.Generic.IEnumerable<NormeRex.Desktop.DataImport.ImportSetout> Enumerate()
        {
            foreach (ImportOutcome attempt in Attempts)
            {
                if (!attempt.IsValid)
                {
                    NormeRex.Desktop.DataImport.ImportSetout errorSetout = NormeRex.Desktop.DataImport.ImportSetout.Error(attempt.ErrorMessage);
                    yield return errorSetout;
                    continue;
                }

                bool created = TryCreateSetout(attempt, out NormeRex.Desktop.DataImport.ImportSetout setout);
                if (!created)
                    continue;

                yield return setout;
            }
        }

        bool TryCreateSetout(ImportOutcome attempt, out NormeRex.Desktop.DataImport.ImportSetout setout)
        {
            // The config is looked up by the target's name. When RequiresImportConfig is false, a
            // null config is passed on to ImportSetout.Valid as is.
            NormeRex.Data.Xml.Import importConfig = ImportConfigProvider.GetImportConfigByTargetName(attempt.Target.ImportTargetName);

            // When the config is required, both a missing config and one whose Data is null cause
            // the attempt to be skipped.
            if (RequiresImportConfig && importConfig?.Data == null)
            {
                setout = null;
                return false;
            }

            setout = NormeRex.Desktop.DataImport.ImportSetout.Valid(attempt.Target, importConfig, attempt.TryAllImportsOnError);
            // A null from ImportSetout.Valid is also treated as a skip.
            return setout != null;
        }
    }

    internal class ContainerIDsSetoutProvider : SetoutProviderBase
    {
        readonly bool tryAllImportsOnError;
        public ContainerIDsSetoutProvider(NormeRex.PlugIns.AnalysisLaunchParameters launchParameters, NormeRex.Desktop.DataImport.IImportConfigProvider importConfigProvider, NormeRex.PlugIns.Logging.ILog log) : base(launchParameters, importConfigProvider, log)
        {
        }

        protected override bool TryAllImportsOnError => tryAllImportsOnError;

        protected override bool IsImportRequired() => LaunchParameters.IsContainerIDsImportSet;

        /// <summary>
        /// The target name is derived from the measurements the config supports. The error message
        /// derives the same name, so a missing target is reported under the name that was searched
        /// for.
        /// </summary>
        protected override NormeRex.Desktop.DataImport.IImportTarget CreateImportTarget() => FindImportTarget(NormeRex.Desktop.DataImport.ImportTargetNaming.GetContainerIDsTargetName(ImportConfigProvider.SupportedMeasurements));

        protected override string GetErrorMessage() => string.Concat("Unable to import ", NormeRex.Desktop.DataImport.ImportTargetNaming.GetContainerIDsTargetName(ImportConfigProvider.SupportedMeasurements), " data, the protocol does not support this data type.");
    }

    internal class FieldDataSetoutProvider : SetoutProviderBase
    {
        readonly bool tryAllImportsOnError;
        public FieldDataSetoutProvider(NormeRex.PlugIns.AnalysisLaunchParameters launchParameters, NormeRex.Desktop.DataImport.IImportConfigProvider importConfigProvider, NormeRex.PlugIns.Logging.ILog log) : base(launchParameters, importConfigProvider, log)
        {
        }

        protected override bool TryAllImportsOnError => tryAllImportsOnError;

        protected override bool IsImportRequired() => LaunchParameters.IsFieldDataImportSet;

        protected override NormeRex.Desktop.DataImport.IImportTarget CreateImportTarget() => FindImportTarget(NormeRex.Desktop.DataImport.ImportTargetNaming.GetFieldDataImportTargetNameFor(GetFieldDataIndex()));

        /// <summary>
        /// The message shows the index exactly as passed on the command line, not the normalised
        /// form used for the lookup.
        /// </summary>
        protected override string GetErrorMessage() => string.Concat("Unable to import Field data, there is no field matrix with index ", LaunchParameters.FieldDataIndex);

        /// <summary>
        /// Normalises the field index to the decimal text used in target names. A numeric value is
        /// returned as written, so "2" stays "2". Because int.TryParse accepts surrounding
        /// whitespace and a leading sign, " 2" and "-1" also pass through unchanged. Anything else
        /// is converted by ParseIndexFromLetters, and its integer result is turned back into text.
        /// </summary>
        string GetFieldDataIndex()
        {
            string fieldDataIndex = LaunchParameters.FieldDataIndex;

            bool isNumeric = int.TryParse(fieldDataIndex, out int index);
            if (isNumeric)
                return fieldDataIndex;
            
            index = NormeRex.Data.PositionHelpers.ParseIndexFromLetters(fieldDataIndex);
            return index.ToString();
        }
    }

    internal class SampleIDsSetoutProvider : SetoutProviderBase
    {
        readonly bool tryAllImportsOnError;
        public SampleIDsSetoutProvider(NormeRex.PlugIns.AnalysisLaunchParameters launchParameters, NormeRex.Desktop.DataImport.IImportConfigProvider importConfigProvider, NormeRex.PlugIns.Logging.ILog log) : base(launchParameters, importConfigProvider, log)
        {
        }

        protected override bool TryAllImportsOnError => tryAllImportsOnError;

        protected override bool IsImportRequired() => LaunchParameters.IsSampleIDsImportSet;

        /// <summary>
        /// The name is matched case-insensitively, so a target called "sample ids" also qualifies.
        /// </summary>
        protected override NormeRex.Desktop.DataImport.IImportTarget CreateImportTarget() => FindImportTarget("Sample IDs");

        protected override string GetErrorMessage() => "Unable to import Sample IDs data, the protocol does not support this data type.";
    }

    internal class MeasurementsSetoutProvider : SetoutProviderBase
    {
        public MeasurementsSetoutProvider(NormeRex.PlugIns.AnalysisLaunchParameters launchParameters, NormeRex.Desktop.DataImport.IImportConfigProvider importConfigProvider, NormeRex.PlugIns.Logging.ILog log) : base(launchParameters, importConfigProvider, log)
        {
        }

        /// <summary>
        /// Measurement outcomes are always created with TryAllImportsOnError set to true.
        /// </summary>
        protected override bool TryAllImportsOnError => true;

        /// <summary>
        /// The license check runs only after the raw-data flag is found set, so an unrequested
        /// import never queries the config provider. The logged value is the same permission that
        /// decides the result.
        /// </summary>
        protected override bool IsImportRequired()
        {
            if (!LaunchParameters.IsRawDataImportSet)
                return false;

            bool isAllowed = ImportConfigProvider.IsMeasurementsImportAllowed();
            Log.Debug($"License allows package editing: {isAllowed}");

            return isAllowed;
        }

        /// <summary>
        /// Measurements are found by data type rather than by name, taking the first target with
        /// that type.
        /// </summary>
        protected override NormeRex.Desktop.DataImport.IImportTarget CreateImportTarget() => FindImportTarget(NormeRex.Data.DataType.Measurements);

        protected override string GetErrorMessage() => "Unable to import measurements data for a protocol without a measurements section.";
    }
}
