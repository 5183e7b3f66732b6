using NormeRex.Data;
using NormeRex.Data.Assays;
using NormeRex.Data.Import;
using NormeRex.Data.Xml;
using JetBrains.Annotations;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.Desktop.DataImport;
using NormeRex.PlugIns.DataImport;
using System.Collections.Generic;

namespace ImportWizard
{
    /// <summary>
    /// Import target whose data type and known kind are fixed at construction from the section and
    /// its parameter table.
    /// </summary>
    [UsedImplicitly]
    class TransformParameterSection:ConfigSectionBase, ITransformParameterSection, IImportTarget
    {
        private readonly ParamTableDetails _details;
        private readonly string _importTargetName;
        private readonly DataType _dataType;
        private readonly SupportedMeasurements _measurements;
        private readonly ImportTargetKnownType _knownType;

        public TransformParameterSection(assaySection baseSection, ParamTableDetails details) : base(baseSection)
        {
            _details = details;

            _importTargetName = baseSection.customName;
            // A text list when the table's right column holds labels (strings); every other column
            // type maps to a numeric list.
            _dataType = DataTypeFromParamTableDetails(details);
            _measurements = PlateDataConstants.SupportedMeasurements;
            var knownKnownType = ImportTargetKnownType.Other;
            // Only the blank-plate-for-recovery section is marked Blank, and the sample IDs table
            // SampleIDs (the kind the command line's sample IDs import resolves its file by); every
            // other section stays Other.
            if (Id == assaySectionID.dataImportFromPlateReader_blankPlateForRecovery) knownKnownType = ImportTargetKnownType.Blank;
            if (Id == assaySectionID.InputSampleIDs) knownKnownType = ImportTargetKnownType.SampleIDs;
            _knownType = knownKnownType;
        }

        public ParamTableDetails Details => _details;
        
        public string ImportTargetName => _importTargetName;

        public DataType DataType => _dataType;

        public SupportedMeasurements Measurements => _measurements;

        /// <summary>
        /// Fixed at zero for every instance.
        /// </summary>
        public int Priority => 0;

        public ImportTargetKnownType KnownType => _knownType;

        private DataType DataTypeFromParamTableDetails(ParamTableDetails details)
        {
            return details.GetRightColumnType() == NormeRex.Data.Series.RightColumnType.String ? DataType.ListText : DataType.ListNumeric;
        }

        public IEnumerable<ITransformParameterHeader> GetParameters()
        {
            // A transform section exposes exactly one parameter header: its own table details.
            yield return Details;
        }
    }
}
