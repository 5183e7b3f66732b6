/*
 * Maps a RenderType to the renderer that handles it. Each renderer sits in a static Lazy field, so
 * it is created on first request, and every provider instance shares the same five objects. Later
 * requests for a type return that same instance, which means any state a renderer keeps carries
 * over between renders. With the default Lazy mode, concurrent first requests still create each
 * renderer only once.
 */
using System;
using App.Heatmap;
using NormeRex.PlugIns.LayoutRendering;

namespace NormeRex.LayoutRendering
{
    /// <summary>
    /// The class has no instance fields; its renderers live in static fields, which serialization
    /// does not carry.
    /// </summary>
    [Serializable]
    internal class LayoutRendererProvider
    {
        private static readonly Lazy<LayoutRenderer>
            _layoutRendererLazy =
            new Lazy<LayoutRenderer>(() => new LayoutRenderer());

        private static readonly Lazy<RackLayoutRenderer>
            _rackLayoutRendererLazy =
            new Lazy<RackLayoutRenderer>(() => new RackLayoutRenderer());

        private static readonly Lazy<MatrixCellRenderer>
            _matrixCellRendererLazy =
            new Lazy<MatrixCellRenderer>(() => new MatrixCellRenderer());

        private static readonly Lazy<TrendRenderer>
            _trendRendererLazy =
            new Lazy<TrendRenderer>(() => new TrendRenderer());

        private static readonly Lazy<HeatmapLegendRenderer>
            _heatmapLegendRendererLazy =
            new Lazy<HeatmapLegendRenderer>(() => new HeatmapLegendRenderer());

        public ILayoutRenderer GetRenderer(RenderType renderType)
        {
            switch (renderType)
            {
                case RenderType.Layout:
                    {
                        return _layoutRendererLazy.Value;
                    }
                case RenderType.RackLayout:
                    {
                        return _rackLayoutRendererLazy.Value;
                    }
                // EndpointMatrix is drawn by the cell-value matrix renderer, and KineticMatrix by
                // the trend renderer.
                case RenderType.EndpointMatrix:
                    {
                        return _matrixCellRendererLazy.Value;
                    }
                case RenderType.KineticMatrix:
                    {
                        return _trendRendererLazy.Value;
                    }
                // Heatmap requests go to the legend renderer rather than a separate heatmap
                // renderer.
                case RenderType.Heatmap:
                    {
                        return _heatmapLegendRendererLazy.Value;
                    }
                default:
                    {
                        // Unlisted types throw instead of returning null, so callers never receive
                        // a missing renderer.
                        throw new ArgumentOutOfRangeException("renderType");
                    }
            }
        }
    }
}
