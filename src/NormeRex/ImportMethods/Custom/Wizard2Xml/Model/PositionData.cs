/*
 * A List<T> of values for one sample position that also carries an IsFlagged marker; only the
 * two-argument constructor sets it, the others leave it false.
 */
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Model
{
    public class PositionData<T> : List<T>
    {
        #region Public Properties

        public bool IsFlagged { get; set; }

        #endregion

        #region Constructors

        public PositionData()
        {
        }

        public PositionData(IEnumerable<T> items) : base(items)
        {
        }

        public PositionData(IEnumerable<T> items, bool isFlagged) : base(items)
        {
            IsFlagged = isFlagged;
        }

        #endregion
    }
}
