using System.Collections.Generic;

namespace NormeRex.WebDesktopCommon.Layout
{
    /// <summary>
    /// The state of one layout in the editor: its size and one editor position for each of its
    /// NumPositions (Width * Height) positions.
    /// </summary>
    public class SingleLayoutEditor
    {
        public int Width { get; set; }

        public int Height { get; set; }

        public int NumPositions { get; set; }

        public List<LayoutPosEditor> LayoutPositions { get; set; } = new List<LayoutPosEditor>();
    }
}
