/*
 * Holds one right-column cell's state: an untyped value, read-only and numeric flags, and the text
 * brush.
 */
using System.Windows.Media;

namespace NormeRex.Desktop.SeriesTableEditor
{
    public class RightColumnModel
    {
        bool _isReadonly;
        bool _isNumeric;
        object _value;
        /// <summary>
        /// Text draws black unless a caller assigns another brush, and the setter also accepts
        /// null.
        /// </summary>
        Brush foreground = Brushes.Black; 

        public RightColumnModel()
        {

        }
        public bool IsReadonly
        {
            get { return _isReadonly; }
            set { _isReadonly = value; }
        }

        public bool IsNumeric
        {
            get { return _isNumeric; }
            set { _isNumeric = value; }
        }

        /// <summary>
        /// Stored as given, with no check against IsNumeric or IsReadonly.
        /// </summary>
        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }
        public Brush Foreground
        {
            get { return foreground; }
            set { foreground = value; }
        }
    }
}
