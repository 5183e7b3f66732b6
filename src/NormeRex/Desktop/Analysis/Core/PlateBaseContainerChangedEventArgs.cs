/*
 * Generic base for plate event data, holding a layout and a container set whose values have type
 * T. Subclasses expose these protected fields through their own typed properties.
 */
namespace NormeRex.Desktop.Analysis.Core
{
    using System;

    using static NormeRex.Data.Layout.LayoutDetails;
    using NormeRex.Data.Pmc;

    public class PlateBaseContainerChangedEventArgs<T> : EventArgs
    {
        protected readonly BaseLayout BaseLayout;
        protected readonly ContainersBase<T> BaseContainers;

        public PlateBaseContainerChangedEventArgs(BaseLayout layout, ContainersBase<T> containers)
        {
            this.BaseLayout = layout;
            this.BaseContainers = containers;
        }
    }
}
