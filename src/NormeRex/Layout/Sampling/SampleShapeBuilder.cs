/*
 * Turns a fill configuration and a linear well range on a layout into a sample shape keyed by
 * linear well index. Build stores the config and range in fields that the private helpers read, so
 * those helpers depend on Build having set them first. Build converts the range ends to grid
 * positions and derives a shape key from the fill flags. It then gets the positions from the
 * algorithm factory, produces one group number per position, and pairs groups with positions by
 * index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Layout.Sampling.Models;

namespace NormeRex.Layout.Sampling
{
    using Layout = global::NormeRex.Data.Layout.LayoutDetails.Layout;

    public class SampleShapeBuilder
    {
        private readonly Layout _layout;
        private ISampleShapeConfig _sampleShapeConfig;
        private Range<int> _range;
        private readonly ISampleGeneratorProvider _sampleGeneratorProvider;

        public SampleShapeBuilder(Layout layout)
        {
            _layout = layout ?? throw new ArgumentNullException(nameof(layout));
            // Every builder uses SampleAlgorithmFactory to choose its generators.
            _sampleGeneratorProvider = new SampleAlgorithmFactory();
        }

        private Layout Layout => _layout;

        private ISampleShapeConfig SampleShapeConfig
        {
            get => _sampleShapeConfig;
            set => _sampleShapeConfig = value;
        }

        private Range<int> Range
        {
            get => _range;
            set => _range = value;
        }

        private ISampleGeneratorProvider _algorithmFactory => _sampleGeneratorProvider;

        public SampleShape Build(ISampleShapeConfig config, Range<int> range)
        {
            SampleShapeConfig = config ?? throw new ArgumentNullException(nameof(config));
            Range = range ?? throw new ArgumentNullException(nameof(range));

            // Replicates below 1 are rejected here, because later steps use the count as a run
            // length.
            if (SampleShapeConfig.Replicates < 1)
            {
                throw new ArgumentOutOfRangeException("Replicates");
            }

            var block = CreateSampleBlock();
            var shapeKey = GetShapeKey();
            var positions =
                GetPositions(block, shapeKey).ToList();
            var groups =
                GetGroups(block, positions, shapeKey).ToList();
            return CreateSampleShape(groups, positions);
        }

        private SampleBlock CreateSampleBlock()
        {
            // The start and end linear indices become grid positions through the layout width. The
            // block also carries the full layout size and the replicate count.
            WellPosition item = WellPosition.FromLinearIndex(Range.Start, Layout.Width);
            WellPosition item2 = WellPosition.FromLinearIndex(Range.End, Layout.Width);

            return new SampleBlock(
                new Range<IGridPosition>(item, item2),
                new GridSize(Layout.Width, Layout.Height),
                SampleShapeConfig.Replicates);
        }

        private ShapeKey GetShapeKey()
        {
            var direction = SampleShapeConfig.IsFillDirectionByRow ? FillDirection.Horizontal : FillDirection.Vertical;
            var type = ShapeType.None;

            // Without rectangular fill, the type stays None and the direction comes straight from
            // IsFillDirectionByRow. With rectangular fill, ShapeKeys picks both the type and the
            // direction from the fill and replicate flags.
            if (SampleShapeConfig.IsRectangularFill)
            {
                var value = (SampleShapeConfig.IsFillDirectionByRow, SampleShapeConfig.IsRepFillDirectionByRow);

                // With a single replicate, the replicate flag is overwritten with the fill flag,
                // so IsRepFillDirectionByRow cannot change the key.
                if (SampleShapeConfig.Replicates < 2)
                {
                    value.Item2 = SampleShapeConfig.IsFillDirectionByRow;
                }

                var shapeKey = ShapeKeys.GetShapeKey(value.Item1, value.Item2);
                var item = shapeKey.Type;
                var item2 = shapeKey.Direction;

                type = item;
                direction = item2;
            }

            return new ShapeKey(type, direction);
        }

        private IEnumerable<IGridPosition> GetPositions(
            ISampleBlock block, ShapeKey shapeKey)
        {
            // A one-well range skips the generator and yields just that position.
            if (block.Range.Start.Equals(block.Range.End))
            {
                return new List<IGridPosition> { block.Range.Start };
            }

            return _algorithmFactory.GetSampleGenerator(shapeKey).GenerateSamples(block);
        }

        private IEnumerable<int> GetGroups(ISampleBlock block,
            ICollection<IGridPosition> positions, ShapeKey shapeKey)
        {
            // For the unused sample type, the group is 0 and never increments. Otherwise, with
            // Group 3, IsIncrement set and 2 replicates, the sequence runs 3, 3, 4, 4 unless the
            // fill predicate ends a run early. Without IsIncrement, the replicate count passed is
            // 0, so every position gets 3.
            var isUnused = SampleShapeConfig.SampleTypeId == NormeRex.Data.Layout.LayoutDetails.UnusedType;
            var isIncrement = SampleShapeConfig.IsIncrement && !isUnused;
            var group = isUnused ? 0 : SampleShapeConfig.Group;
            var gridSize = GridSize.FromRange(block.Range);

            return new SampleIndexSequence(
                (uint)(isIncrement ? SampleShapeConfig.Replicates : 0),
                FillPredicates.GetFillPredicate(shapeKey, gridSize, positions.Count, SampleShapeConfig.Replicates))
                .Generate(group, positions.Count);
        }

        private SampleShape CreateSampleShape(
            IList<int> groups, IList<IGridPosition> positions)
        {
            var sampleShape = new SampleShape();

            // Groups and positions are paired by index, so the groups list must hold at least
            // positions.Count values.
            for (var i = 0; i < positions.Count; i++)
            {
                var sampleTypeId = SampleShapeConfig.SampleTypeId;
                var value = sampleTypeId.Value;
                var item = groups[i];
                NullableHelper.Reset(ref sampleTypeId);
                var value2 = new SampleInfo(value, item, sampleTypeId);
                var key = positions[i].ToLinearIndex(Layout.Width);
                sampleShape.Add(key, value2);
            }

            return sampleShape;
        }
    }
}
