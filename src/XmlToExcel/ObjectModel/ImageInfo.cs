/*
 * Describes an image on a sheet: its source, the cell it sits at, and whether it is absolute,
 * linked or locked.
 */
namespace XmlToExcel.ObjectModel
{
    public class ImageInfo : ElementInfo
    {
        public ImageInfo(string id) : base(id) { }

        private string _source;
        public string Source
        {
            get { return _source; }
            set { _source = value; }
        }

        /// <summary>
        /// An alternative to Source for naming the picture; nothing here chooses between them or
        /// requires either.
        /// </summary>
        private string _manifestResourceStream;
        public string ManifestResourceStream
        {
            get { return _manifestResourceStream; }
            set { _manifestResourceStream = value; }
        }

        /// <summary>
        /// Row and Col default to 0, and Absolute and Lock to false; none of them is checked here.
        /// </summary>
        private int _row;
        public int Row
        {
            get { return _row; }
            set { _row = value; }
        }

        private int _col;
        public int Col
        {
            get { return _col; }
            set { _col = value; }
        }

        private bool _absolute;
        public bool Absolute
        {
            get { return _absolute; }
            set { _absolute = value; }
        }

        private string _link;
        public string Link
        {
            get { return _link; }
            set { _link = value; }
        }

        private bool _lock;
        public bool Lock
        {
            get { return _lock; }
            set { _lock = value; }
        }
    }
}
