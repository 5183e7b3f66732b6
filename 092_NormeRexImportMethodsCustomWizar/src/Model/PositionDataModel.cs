using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Model
{
    /// <summary>
    /// The values for one position; IsFlagged marks a position with no holder detected.
    /// </summary>
    public class PositionDataModel<T> : List<T>
    {
        #region Public Properties

        public bool IsFlagged { get; set; }

        #endregion

        #region Constructors

        public PositionDataModel()
        {
        }

        public PositionDataModel(IEnumerable<T> items) : base(items)
        {
        }

        #endregion
    }
}
