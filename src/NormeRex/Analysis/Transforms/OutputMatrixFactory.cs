/*
 * Builds an output matrix shaped like an input matrix and sets each position's flagged state from
 * layout information for one z container. Each public method first gets the output from the input,
 * either as a clone with empty or flagged points or as an endpoint matrix. It then hands that
 * output to process, which walks the positions by index and skips any whose layout type id is in
 * the used-types list. The whole-matrix methods copy points and re-flag them position by position,
 * while the endpoint methods only mark positions flagged.
 */
using System;
using System.Linq;

using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.Analysis.Transforms
{
    public class OutputMatrixFactory
    {
        private readonly LayoutDetails.Layout _layout;
        private readonly int _zContainerIndex;
        private readonly Int32[] _usedTypes;
        /// <summary>
        /// Chosen once by BuildPointHandler from the excluded-results setting, then applied to each
        /// point of a used position that is not already flagged.
        /// </summary>
        private readonly Func<PointBase, PointBase> _excludedHandler;

        public OutputMatrixFactory(LayoutDetails.Layout layout, int zContainerIndex, Int32[] usedTypes, TransformSettingsExcludedResults excludedHandling)
        {
            _layout = layout;
            _zContainerIndex = zContainerIndex;
            _usedTypes = usedTypes;
            _excludedHandler = BuildPointHandler(excludedHandling);
        }

        private LayoutDetails.Layout Layout
        {
            get { return _layout; }
        }

        private Int32 ZContainerIndex
        {
            get { return _zContainerIndex; }
        }

        private Int32[] UsedTypes
        {
            get { return _usedTypes; }
        }

        private Func<PointBase, PointBase> ExcludedHandler
        {
            get { return _excludedHandler; }
        }

        public TMatrix Create<TMatrix>(TMatrix input) where TMatrix : IMatrix<Double>
        {
            var output = input.CloneMatrixWithEmptyPoints();
            process(input, output, MakeFlaggedPosition);
            return output;
        }

        public Matrix1D<Double> CreateEndpoint<TMatrix>(TMatrix input) where TMatrix : IMatrix<Double>
        {
            var output = input.GetEmptyEndpointMatrix();
            process(input, output, MakeEmptyPosition);
            return output;
        }

        public TMatrix CreateFlagged<TMatrix>(TMatrix input) where TMatrix : IMatrix<Double>
        {
            var output = input.CloneMatrixWithFlaggedPoints();
            process(input, output, MakeFlaggedPosition);
            return output;
        }

        public Matrix1D<Double> CreateEndpointFlagged<TMatrix>(TMatrix input) where TMatrix : IMatrix<Double>
        {
            var output = input.GetFlaggedPointsEndpointMatrix();
            process(input, output, MakeEmptyPosition);
            return output;
        }

        /// <summary>
        /// Input and output positions are paired by the same index i, so the output must hold at
        /// least input.NumPositions positions; the layout info for that index is looked up within
        /// the z container.
        /// </summary>
        private void process(IMatrix<Double> input, IMatrix<Double> output, Action<IPosition, IPosition, SampleInfo> action)
        {
            var count = input.NumPositions;
            for (var i = 0; i < count; i++)
            {
                var iPos = input[i];
                var oPos = output[i];
                var curInfo = Layout.GetLayoutPosition(ZContainerIndex, i);
                // A position whose TypeId is in the list keeps whatever the output already held
                // for it; the action runs only for the others.
                if (!UsedTypes.Contains(curInfo.TypeId))
                {
                    action(iPos, oPos, curInfo);
                }
            }
        }

        private void MakeEmptyPosition(IPosition f, IPosition t, SampleInfo c)
        {
            t.IsFlagged = true;
        }

        /// <summary>
        /// A used position that is already flagged only gets its target marked flagged. Any other
        /// used position has its points passed through ExcludedHandler, and an unused position has
        /// every point converted with CreateFlagged.
        /// </summary>
        private void MakeFlaggedPosition(IPosition f, IPosition t, SampleInfo c)
        {
            if (c.IsUsed)
            {
                if (f.IsFlagged())
                {
                    t.IsFlagged = true;
                }
                else
                {
                    moveFlagged(f, t);
                }
            }
            else
            {
                moveFlaggedWithProcessors(f, t);
            }
        }

        private void moveFlaggedWithProcessors(IPosition f, IPosition t)
        {
            moveFlagged(f, t, (p) => p.CreateFlagged());
        }

        private void moveFlagged(IPosition f, IPosition t)
        {
            moveFlagged(f, t, ExcludedHandler);
        }

        private void moveFlagged(IPosition f, IPosition t, Func<PointBase, PointBase> handler)
        {
            // The target is indexed with the source's point indices, so it needs at least
            // f.NumPoints points.
            for (var i = 0; i < f.NumPoints; i++)
            {
                t[i] = handler(f[i]);
            }
            // After all points are copied, the result of IsFlagged() on the target decides whether
            // to set its IsFlagged property; a false result leaves the property as it was.
            if (t.IsFlagged())
            {
                t.IsFlagged = true;
            }
        }

        private static Func<PointBase, PointBase> BuildPointHandler(TransformSettingsExcludedResults excludedHandling)
        {
            switch (excludedHandling)
            {
                case TransformSettingsExcludedResults.ForceFlagOn:
                    return p => p.CloneWithFlaggedStatus(true);
                case TransformSettingsExcludedResults.ForceFlagOff:
                    return p => p.CloneWithFlaggedStatus(false);
            }
            // Any setting other than ForceFlagOn or ForceFlagOff falls through to CreateFlagged,
            // the same conversion used for unused positions.
            return p => p.CreateFlagged();
        }
    }
}
