/*
 * Holds the mutable display and editing settings of a single cell. Every property except Borders
 * can be replaced. Borders is created together with the style and changed in place through its own
 * setters. A new style is enabled, not read-only and not struck through. Its nullable height and
 * colours start as null, meaning unset. Its enums start at their default values.
 */
using System.Windows;
using System.Windows.Media;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models
{
    public class CellStyle
    {
        /// <summary>
        /// Starts true, unlike the other flags, so a newly created style leaves the cell enabled.
        /// </summary>
        private bool enabled = true;

        private bool isReadOnly;

        private CellType type;

        private System.Type valueType;

        /// <summary>
        /// Null means this style sets no row height.
        /// </summary>
        private int? rowHeight;

        /// <summary>
        /// Null means this style sets no text colour.
        /// </summary>
        private Color? foreground;

        /// <summary>
        /// Null means this style sets no fill colour.
        /// </summary>
        private Color? background;

        /// <summary>
        /// Read-only and created per instance, so each style owns its own borders object. Pens are
        /// set on that object instead of replacing it.
        /// </summary>
        private readonly CellBorders borders = new CellBorders();

        /// <summary>
        /// Unless set, this is VerticalAlignment.Top, the enum's default value.
        /// </summary>
        private VerticalAlignment verticalAlignment;

        /// <summary>
        /// Unless set, this is HorizontalAlignment.Left, the enum's default value.
        /// </summary>
        private HorizontalAlignment horizontalAlignment;

        private bool isStrikethrough;

        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
            set
            {
                this.enabled = value;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }
            set
            {
                this.isReadOnly = value;
            }
        }

        public CellType Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }

        public System.Type ValueType
        {
            get
            {
                return this.valueType;
            }
            set
            {
                this.valueType = value;
            }
        }

        public int? RowHeight
        {
            get
            {
                return this.rowHeight;
            }
            set
            {
                this.rowHeight = value;
            }
        }

        public Color? Foreground
        {
            get
            {
                return this.foreground;
            }
            set
            {
                this.foreground = value;
            }
        }

        public Color? Background
        {
            get
            {
                return this.background;
            }
            set
            {
                this.background = value;
            }
        }

        public CellBorders Borders
        {
            get
            {
                return this.borders;
            }
        }

        public VerticalAlignment VerticalAlignment
        {
            get
            {
                return this.verticalAlignment;
            }
            set
            {
                this.verticalAlignment = value;
            }
        }

        public HorizontalAlignment HorizontalAlignment
        {
            get
            {
                return this.horizontalAlignment;
            }
            set
            {
                this.horizontalAlignment = value;
            }
        }

        public bool IsStrikethrough
        {
            get
            {
                return this.isStrikethrough;
            }
            set
            {
                this.isStrikethrough = value;
            }
        }
    }
}
