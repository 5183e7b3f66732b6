/*
 * String-valued plate container event data. The constructor accepts only FieldContainers, so
 * casting BaseContainers back in Containers cannot fail for instances built here.
 */
namespace NormeRex.Desktop.Analysis.Core
{
    using static NormeRex.Data.Layout.LayoutDetails;
    using NormeRex.Data.Pmc;

    public class PlateFieldContainerChangedEventArgs : PlateBaseContainerChangedEventArgs<string>
    {
        public PlateFieldContainerChangedEventArgs(BaseLayout layout, FieldContainers containers)
            : base(layout, containers)
        {
        }

        public FieldContainers Containers => (FieldContainers)this.BaseContainers;

        public BaseLayout Layout => this.BaseLayout;
    }
}
