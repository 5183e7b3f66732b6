/*
 * Turns a layout into a sequenced one: a rack layout becomes a user layout and is sequenced, then
 * ToLayoutSequence rebuilds layout details from it through the factory; other layouts are cast or
 * converted without sequencing.
 */
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Rack
{
    public static class LayoutDetailsExtensions
    {
        public static Layout.LayoutDetails.Layout ToLayoutSequence(this BaseLayout layout, int number = -1)
        {
            if (layout == null) return null;
            if (layout is RackLayout rackLayout)
            {
                UserLayoutType userLayout = rackLayout.ToUserLayout();

                // -1 selects the rack's count of positions excluding unused ones.
                userLayout.SequenceRackLayout(number == -1 ? rackLayout.NumPositionWithoutUnused : number);

                return Layout.LayoutDetailsFactory.ToLayoutDetails(userLayout);
            }
            // Yields null for a layout of any other type.
            return layout as Layout.LayoutDetails.Layout;
        }

        public static UserLayoutType ToUserLayoutTypeSequence(this BaseLayout layout, int number = -1)
        {
            if (layout is RackLayout rackLayout)
            {
                UserLayoutType userLayout = rackLayout.ToUserLayout();

                // Here -1 is passed on unchanged, not replaced.
                userLayout.SequenceRackLayout(number);

                return userLayout;
            }
            return (layout as Layout.LayoutDetails.Layout).ToUserLayout();
        }
    }
}
