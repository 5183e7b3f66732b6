using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Desktop.DataImport;
using NormeRex.PlugIns.DataImport;

#nullable enable

namespace ImportWizard
{
    /// <summary>
    /// Wraps a base target as one numbered element of a list, taking measurements, priority and
    /// known type from the base and reporting its own data type as a text list.
    /// </summary>
    internal class IndexedImportTarget : ISelectableImportTarget
    {
        private readonly string _elementName;
        private readonly string _importTargetName;
        private readonly int _index;
        private readonly IImportTarget _baseTarget;

        public IndexedImportTarget(IImportTarget baseTarget, string elementName, int index)
        {
            // The index is zero-based but the displayed name is one-based: index 0 gives a name
            // built from the base name and "1".
            _importTargetName = ImportTargetNaming.CreateIndexed(baseTarget.ImportTargetName, $"{index + 1}");
            _baseTarget = baseTarget;
            _index = index;
            _elementName = elementName;
        }

        public string ElementName => _elementName;

        public string ImportTargetName => _importTargetName;

        public DataType DataType => DataType.ListText;

        public SupportedMeasurements Measurements => BaseTarget.Measurements;

        public int Priority => BaseTarget.Priority;

        public ImportTargetKnownType KnownType => BaseTarget.KnownType;

        public int Index => _index;

        public IImportTarget BaseTarget => _baseTarget;
    }
}
