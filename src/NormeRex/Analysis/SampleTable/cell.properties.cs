/*
 * Immutable wrapper that pairs a report Cell with flags saying how its content was obtained.
 * Instances come only from the three factories. GetPredefined sets no flags. GetRaw sets IsRaw
 * and, optionally, IsEmpty. GetCalculated sets IsCalculated.
 */
using NormeRex.Data.Report;

namespace NormeRex.Analysis.SampleTable
{
    public class CellProperties
    {
        #region private state
        private readonly bool _isRaw;
        private readonly bool _isEmpty;
        private readonly bool _isCalculated;
        private readonly Cell _cell;

        /// <summary>
        /// The constructor is private, so only the factory combinations exist: IsRaw and
        /// IsCalculated are never both true, and IsEmpty can only be set through GetRaw.
        /// </summary>
        private CellProperties(Cell cell, bool isEmpty = false, bool isRaw = false, bool isCalculated = false)
        {
            _cell = cell;
            _isEmpty = isEmpty;
            _isRaw = isRaw;
            _isCalculated = isCalculated;
        }
        #endregion

        #region static methods
        public static CellProperties GetPredefined(Cell data)
        {
            return new CellProperties(data);
        }

        public static CellProperties GetRaw(Cell data, bool isEmpty = false)
        {
            return new CellProperties(data, isEmpty, true);
        }

        public static CellProperties GetCalculated(Cell data)
        {
            return new CellProperties(data, false, false, true);
        }
        #endregion

        #region public interface
        public bool IsRaw
        {
            get { return _isRaw; }
        }

        public bool IsCalculated
        {
            get { return _isCalculated; }
        }

        public bool IsEmpty
        {
            get { return _isEmpty; }
        }

        public Cell Data
        {
            get { return _cell; }
        }
        #endregion
    }
}
