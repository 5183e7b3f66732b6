using NormeRex.Data.Helpers;
using NormeRex.Data.Pmc;

namespace NormeRex.Analysis.SampleTable
{
    /// <summary>
    /// Represents a well defined value in the assay or analysis with the purpose of identifying it as being a point
    /// of interest (e.g. a precision flag).
    /// 
    /// </summary>
    public class PositionValue : IPositionValue
    {
        private readonly double _value;

        /// <summary>
        /// Represents the degree of precision expressed by the result value
        /// </summary>
        private readonly bool _isFlagged;

        private PositionValue(double value, bool isFlagged)
        {
            _value = value;
            _isFlagged = isFlagged;
        }

        public static PositionValue FromFixedValue(double value)
        {
            return new PositionValue(value, false);
        }

        /// <summary>
        /// An empty position gives NaN and is flagged; otherwise the first entry is read as a
        /// double with the position's own flag.
        /// </summary>
        public static PositionValue FromPosition(IPosition position)
        {
            return position.IsEmpty() ? new PositionValue(double.NaN, true) : 
                                        new PositionValue(position[0].GetValue<double>(), position.IsFlagged());
        }

        public double Value
        {
            get { return _value; }
        }

        public bool IsFlagged
        {
            get { return _isFlagged; }
        }

        /// <summary>
        /// Easy C# conversion from the primitive value types
        /// </summary>
        /// <param name="value">a user defined value</param>
        /// <returns>a position value with precision info stripped from it</returns>
        public static implicit operator PositionValue(double value)
        {
            return FromFixedValue(value);
        }
    }
}
