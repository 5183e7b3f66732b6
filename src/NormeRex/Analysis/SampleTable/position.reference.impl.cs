/*
 * Identifies a position by its Z position index and an optional Z container index, and holds a
 * per-position table of named fixed values. SetFixedValue stores a value under a key or replaces
 * the one already there. GetFixedValue returns the stored value, or null if the key was never set.
 */
using System.Collections.Generic;

namespace NormeRex.Analysis.SampleTable
{
    /// <summary>
    /// Represents the location of a position of interest, usually in the context of a replicate series
    /// </summary>
    public class PositionReference : IPositionReference
    {
        private readonly int _zPositionIndex;

        private readonly int? _zContainerIndex;

        private readonly Dictionary<string, double> _fixedValues = 
            new Dictionary<string, double>();


        /// <summary>
        /// The container index defaults to null when a reference is created without one.
        /// </summary>
        public PositionReference(int zPositionIndex, int? zContainerIndex = null)
        {
            _zPositionIndex = zPositionIndex;
            _zContainerIndex = zContainerIndex;
        }

        public int ZPositionIndex
        {
            get { return _zPositionIndex; }
        }

        public int? ZContainerIndex
        {
            get { return _zContainerIndex; }
        }

        private Dictionary<string, double>  FixedValues
        {
            get { return _fixedValues; }
        }

        public void SetFixedValue(string key, double value)
        {
            FixedValues[key] = value;
        }

        public double? GetFixedValue(string key)
        {
            double? value = null;
            // Returning double? lets callers tell an unset key apart from a stored value such as 0
            // or NaN.
            if (FixedValues.ContainsKey(key))
                value = FixedValues[key];

            return value;
        }
    }
}
