/*
 * Styles grid data points by sample type: each point's position indexes into the supplied
 * positions list, and that entry's type id decides whether the point is editable or hidden.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Desktop.LayoutGrid;

namespace CastHelpers
{
    internal class SampleTypeDataPointStyler : CommonDataStyleProvider
    {
        private readonly IReadOnlyList<int> editableSampleTypes;
        private readonly IReadOnlyList<IndexedPosition> indexedPositions;

        public SampleTypeDataPointStyler(ColoringSchema coloringSchema, IReadOnlyList<int> editableSampleTypes, IReadOnlyList<IndexedPosition> indexedPositions)
            : base(coloringSchema)
        {
            this.editableSampleTypes = editableSampleTypes;
            this.indexedPositions = indexedPositions;
        }

        private IReadOnlyList<int> EditableSampleTypes => editableSampleTypes;

        private IReadOnlyList<IndexedPosition> IndexedPositions => indexedPositions;

        protected override DataPointType GetDataPointType(DataPointReference dataPointReference)
        {
            var indexedPosition = IndexedPositions.ElementAtOrDefault(dataPointReference.Position);

            // An empty editable list hides nothing; otherwise a point is hidden unless its type id
            // is listed, e.g. with editable types {2, 5} a point whose type id is 3 is hidden.
            if (EditableSampleTypes.Any() && !EditableSampleTypes.Contains(indexedPosition.TypeId))
            {
                return DataPointType.Hidden;
            }

            return DataPointType.Editable;
        }
    }
}
