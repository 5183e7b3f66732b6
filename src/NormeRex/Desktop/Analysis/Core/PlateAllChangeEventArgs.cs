/*
 * Extends the layout-change event data with metadata, a multiple-container flag, a
 * long-running-marker flag and a ContainerChange value. The layout and containers are passed to
 * PlateLayoutChangedEventArgs.
 */
namespace NormeRex.Desktop.Analysis.Core
{
    using System.Collections.Generic;
    using System.Linq;

    using static NormeRex.Data.Layout.LayoutDetails;
    using NormeRex.Data.Pmc;
    using NormeRex.PlugIns.ImportMethod;

    public class PlateAllChangeEventArgs : PlateLayoutChangedEventArgs
    {
        private readonly MetaData[] meta;
        private readonly bool multipleContainerMode;
        private readonly bool avoidLongRunningMarkers;
        private readonly ContainerChange containerChange;

        public PlateAllChangeEventArgs(Containers<double> containers, bool multipleContainerMode, IEnumerable<MetaData> meta, bool avoidLongRunningMarkers, BaseLayout layout, ContainerChange containerChange)
            : base(layout, containers)
        {
            this.multipleContainerMode = multipleContainerMode;
            this.avoidLongRunningMarkers = avoidLongRunningMarkers;
            this.containerChange = containerChange;
            // The metadata sequence is copied into a new array once, so later changes to the
            // source sequence do not reach handlers. A null sequence becomes an empty array, so
            // Meta is never null.
            this.meta = meta?.ToArray() ?? System.Array.Empty<MetaData>();
        }

        public MetaData[] Meta => this.meta;

        public bool MultipleContainerMode => this.multipleContainerMode;

        public bool AvoidLongRunningMarkers => this.avoidLongRunningMarkers;

        public ContainerChange ContainerChange => this.containerChange;
    }
}
