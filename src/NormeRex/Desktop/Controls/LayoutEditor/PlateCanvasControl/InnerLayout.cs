/*
 * Captures one container of a layout as a fixed view: the layout's width and height in a new
 * dimensions object, that container's positions, and the layout's sample types, all exposed
 * read-only.
 */
using System.Linq;

using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Controls.LayoutEditor.PlateCanvasControl
{
    /// <summary>
    /// Only used for ApplyTo parameter in UserLayoutCommand
    /// </summary>
    public class InnerLayout
    {
        
        private readonly UserLayoutTypeLayoutDimensions _layoutDimensions;
        private readonly SampleInfo[] _layoutPositions;
        private readonly SampleType[] _sampleTypes;

        public InnerLayout(Data.Layout.LayoutDetails.Layout layout, int containerIndex)
        {
            this._layoutDimensions = new UserLayoutTypeLayoutDimensions
            {
                Height = layout.Height,
                Width = layout.Width
            };

            // ToArray copies the positions into a new array, so later additions or removals in the
            // container do not show here, while the sample types below share the layout's own
            // array.
            this._layoutPositions = layout.Containers[containerIndex].Positions.ToArray();
            this._sampleTypes = layout.SampleTypes;
        }

        public UserLayoutTypeLayoutDimensions LayoutDimensions => this._layoutDimensions;

        public SampleInfo[] LayoutPositions => this._layoutPositions;

        public SampleType[] SampleTypes => this._sampleTypes;
    }
}
