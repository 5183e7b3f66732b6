/*
 * Three-level container for matrix values: a list of racks, each holding a list of numbered
 * repeats, each mapping an integer sample position to a PositionDataModel of values. Every level's
 * collection starts empty and is only null if replaced through its setter.
 */
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Model
{
    public class MatrixDataModel<T>
    {
        #region Public Properties

        public List<MatrixRackDataModel<T>> Racks { get; set; } = new List<MatrixRackDataModel<T>>();

        #endregion

        #region Subclasses

        public class MatrixRackDataModel<T1>
        {
            #region Public Properties

            public int Rack { get; set; }
            public List<MatrixRepeatDataModel<T1>> Repeats { get; set; } = new List<MatrixRepeatDataModel<T1>>();

            #endregion
        }

        public class MatrixRepeatDataModel<T1>
        {
            #region Public Properties

            public int Repeat { get; set; }
            public Dictionary<int, PositionDataModel<T1>> Positions { get; set; } = new Dictionary<int, PositionDataModel<T1>>();

            #endregion
        }

        #endregion
    }
}
