/*
 * Holds one WPF Pen for each side of a cell. Each side is independently settable and stays null
 * until it is assigned.
 */
using System.Windows.Media;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models
{
    /// <summary>
    /// A new instance is created inside each CellStyle, so pens set here apply only to the style
    /// that owns this object.
    /// </summary>
    public class CellBorders
    {
        private Pen top;

        private Pen right;

        private Pen bottom;

        private Pen left;

        public Pen Top
        {
            get
            {
                return this.top;
            }
            set
            {
                this.top = value;
            }
        }

        public Pen Right
        {
            get
            {
                return this.right;
            }
            set
            {
                this.right = value;
            }
        }

        public Pen Bottom
        {
            get
            {
                return this.bottom;
            }
            set
            {
                this.bottom = value;
            }
        }

        public Pen Left
        {
            get
            {
                return this.left;
            }
            set
            {
                this.left = value;
            }
        }
    }
}
