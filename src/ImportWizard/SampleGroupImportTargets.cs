/*
 * Builds one numbered import target per entry of spaces. This object serves both as the collection
 * and as the parent target that each IndexedImportTarget is given, along with that entry's value.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Desktop.DataImport;
using NormeRex.PlugIns.DataImport;

namespace ImportWizard
{
    internal class SampleGroupImportTargets : IImportTargetCollection, IImportTarget
    {
        private readonly NormeRex.Data.SupportedMeasurements m_Measurements;

        public SampleGroupImportTargets(int[] spaces)
        {
            // Targets holds a deferred LINQ query, so each enumeration calls CreateTarget again
            // and yields new target objects.
            Targets = Enumerable.Range(0, spaces.Length).Select(i => CreateTarget(i, spaces[i]));
        }

        public string ImportTargetName => "Expression By Sample Group";
        
        public NormeRex.Data.DataType DataType => NormeRex.Data.DataType.ListText;

        public int Priority => 0;
        
        public ImportTargetKnownType KnownType => ImportTargetKnownType.ExpressionBySampleGroup;

        public NormeRex.Data.SupportedMeasurements Measurements => m_Measurements;

        public IEnumerable<IImportTarget> Targets { get; private set; }
        
        private IndexedImportTarget CreateTarget(int order, int space)
        {
            // Numbering is one-based: order 0 gives "1. " followed by the display name registered
            // for ExpressionBySampleGroup.
            var name = $"{order+1}. {NormeRex.Data.MatrixTransform.TransformsInformation.DictionaryInfo[NormeRex.Data.Xml.ClassName.ExpressionBySampleGroup].DisplayName}";
            
            return new IndexedImportTarget(this, name, space);
        }
    }
}
