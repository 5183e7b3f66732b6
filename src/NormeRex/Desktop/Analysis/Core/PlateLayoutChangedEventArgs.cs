/*
 * Double-valued plate layout change event data. The constructor takes Containers<double>, so the
 * cast in Containers cannot fail. PlateAllChangeEventArgs builds on this class.
 */
namespace NormeRex.Desktop.Analysis.Core
{
    using static NormeRex.Data.Layout.LayoutDetails;
    using NormeRex.Data.Pmc;

    public class PlateLayoutChangedEventArgs : PlateBaseContainerChangedEventArgs<double>
    {
        public PlateLayoutChangedEventArgs(BaseLayout layout, Containers<double> containers)
            : base(layout, containers)
        {
        }

        public Containers<double> Containers => (Containers<double>)this.BaseContainers;

        public BaseLayout Layout => this.BaseLayout;
    }
}
