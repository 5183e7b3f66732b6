/*
 * Holds one item's display settings as plain fields behind properties: read-only and numeric
 * flags, an untyped value and a text brush; setters only store, with no checks or change
 * notification.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace NormeRex.Desktop.Controls
{
    public class RightColumnModel
    {
        public RightColumnModel() { }
        bool b_isReadonly;
        public bool IsReadonly
        {
            get
            {
                return b_isReadonly;
            }
            set
            {
                b_isReadonly = value;
            }
        }
        bool b_isNumeric;
        public bool IsNumeric
        {
            get
            {
                return b_isNumeric;
            }
            set
            {
                b_isNumeric = value;
            }

        }
        /// <summary>
        /// Typed as object, so any value or null fits; callers convert it themselves.
        /// </summary>
        object _Value;
        public object Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
            }
        }
        /// <summary>
        /// Starts as black, so Foreground is null only if a caller sets null.
        /// </summary>
        Brush brushForeground = Brushes.Black;
        public Brush Foreground
        {
            get
            {
                return brushForeground;
            }
            set
            {
                brushForeground = value;
            }
        }
    }
}
