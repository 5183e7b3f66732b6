/*
 * Captures one container's layout data for later use: the layout's width and height copied into a
 * new dimensions object, the container's positions, and the layout's sample types.
 */
using System.Linq;
using NormeRex.Data.Extensions;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;

namespace App.Interop
{
    internal class LayoutSnapshot
    {
        private readonly UserLayoutTypeLayoutDimensions _dimensions;
        private readonly SampleInfo[] _positions;
        private readonly SampleType[] _sampleTypes;
 

        public LayoutSnapshot(Layout layout, int containerIndex)
        {
            _dimensions = new UserLayoutTypeLayoutDimensions
            {
                Height = layout.Height,
                Width = layout.Width
            };
            // containerIndex must be a valid index into Containers; ToArray builds a separate
            // array, so later changes to that list are not reflected here.
            _positions = layout.Containers[containerIndex].Positions.ToArray();
            // Same array instance as the layout's, not a copy.
            _sampleTypes = layout.SampleTypes;
        }

        public UserLayoutTypeLayoutDimensions LayoutDimensions
        {
            get
            {
                return _dimensions;
            }
        }

        public SampleInfo[] LayoutPositions
        {
            get
            {
                return _positions;
            }
        }

        public SampleType[] SampleTypes
        {
            get
            {
                return _sampleTypes;
            }
        }

	    }
}
