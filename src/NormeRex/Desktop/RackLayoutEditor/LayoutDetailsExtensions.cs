/*
 * Sequences a BaseLayout for a sample count and returns it either as a LayoutDetails Layout or as
 * a UserLayoutType. Only RackLayout inputs are converted to UserLayoutType and run through the
 * width-based SequenceRackLayout overload; other layouts are passed through or converted
 * unchanged.
 */
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.RackLayoutEditor
{
    public static class LayoutDetailsExtensions
    {
        /// <summary>
        /// Returns null for a null layout, and also for a non-rack layout that is not a Layout,
        /// because of the as cast. Any caller passing -1, explicitly or by default, gets
        /// NumPositionWithoutUnused as the sample count.
        /// </summary>
        public static Data.Layout.LayoutDetails.Layout ToLayoutSequence(this BaseLayout layout, int number = -1)
        {
            if (layout == null)
                return null;

            if (layout is RackLayout)
            {
                var rackLayout = ((RackLayout)layout).ToUserLayout();
                rackLayout.SequenceRackLayout(number == -1 ? ((RackLayout)layout).NumPositionWithoutUnused : number);

                return Data.Layout.LayoutDetailsFactory.ToLayoutDetails(rackLayout);
            }

            return layout as Data.Layout.LayoutDetails.Layout;
        }

        /// <summary>
        /// Returns the sequenced UserLayoutType itself instead of converting it back. The sample
        /// count defaults the same way as in ToLayoutSequence, and the rack width is the layout's
        /// stored Width.
        /// </summary>
        public static UserLayoutType ToUserLayoutTypeSequence(this BaseLayout layout, int number = -1)
        {
            if (layout is RackLayout)
            {
                var rackLayout = ((RackLayout)layout).ToUserLayout();
                rackLayout.SequenceRackLayout(number == -1 ? ((RackLayout)layout).NumPositionWithoutUnused : number);

                return rackLayout;
            }

            return (layout as Data.Layout.LayoutDetails.Layout).ToUserLayout();
        }
    }
}
