/*
 * Holds a chart's x and y SegmentRange bounds as two independently settable properties. Because it
 * is a class, every processor given the same instance sees any change to either range.
 */
using NormeRex.Analysis.Core.Helpers;

namespace Charting
{
    class AxisBounds
    {
        SegmentRange xBounds;
        SegmentRange yBounds;

        public AxisBounds()
        {
        }

        public SegmentRange XBounds
        {
            get
            {
                return xBounds;
            }

            set
            {
                xBounds = value;
            }
        }

        public SegmentRange YBounds
        {
            get
            {
                return yBounds;
            }

            set
            {
                yBounds = value;
            }
        }
    }
}
