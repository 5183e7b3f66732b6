/*
 * Holds a set of fill settings as plain properties that callers set and read; each getter returns
 * its stored field unchanged, and no setting depends on another.
 */
namespace App.Interop
{
    internal class FillOptions
    {
        private bool _IsIncrement;

        private bool _IsShowNextTime;

        private bool _IsRectangularFill;
        private int _Group;
        private int _Replicates;

        private bool _IsRepFillDirectionByRow;

        private bool _IsFillDirectionByRow;


        /// <summary>
        /// Leaves every flag false and both counts zero until a caller sets them.
        /// </summary>
        public FillOptions()
        {
        }

        public bool IsIncrement
        {
            get { return _IsIncrement; }
            set { _IsIncrement = value; }
        }
        public bool IsShowNextTime
        {
            get { return _IsShowNextTime; }
            set { _IsShowNextTime = value; }
        }

        public bool IsRectangularFill
        {
            get { return _IsRectangularFill; }
            set { _IsRectangularFill = value; }
        }
        /// <summary>
        /// Any int is stored as given, including zero or negative values, because the setter
        /// performs no check.
        /// </summary>
        public int Group
        {
            get { return _Group; }
            set { _Group = value; }
        }
        public int Replicates
        {
            get { return _Replicates; }
            set { _Replicates = value; }
        }
        /// <summary>
        /// Stored separately from IsFillDirectionByRow, so the two directions can be set
        /// independently.
        /// </summary>
        public bool IsRepFillDirectionByRow
        {
            get { return this._IsRepFillDirectionByRow; }
            set { this._IsRepFillDirectionByRow = value; }
        }
        public bool IsFillDirectionByRow
        {
            get { return this._IsFillDirectionByRow; }
            set { this._IsFillDirectionByRow = value; }
        }

    }    
}
