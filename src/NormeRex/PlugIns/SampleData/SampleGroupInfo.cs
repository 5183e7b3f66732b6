/*
 * Models measurements grouped by sample. Each replicate reads one position once, at construction,
 * and records whether that position is flagged or empty; it keeps the first value, or NaN when the
 * position is flagged or empty. A group holds its replicates and averages only the unflagged ones.
 * Both types keep a parameter fixed at construction and a writable CalcValue that callers fill in.
 */
using System.Collections.Generic;
using System.Linq;

using NormeRex.Data;
using NormeRex.Data.Pmc;
using static NormeRex.Data.Layout.LayoutDetails;

namespace NormeRex.PlugIns.SampleData
{
    public class SampleGroupInfo
    {
        readonly double _parameter;
        readonly SampleInfo _sample;
        readonly List<SampleReplicateInfo> _data;
        double _calcValue;

        public SampleGroupInfo(double parameter, SampleInfo sample, List<SampleReplicateInfo> data)
        {
            _sample = sample;
            _data = data;
            _parameter = parameter;
        }

        public double Parameter => _parameter;

        public SampleInfo Sample => _sample;

        public List<SampleReplicateInfo> Data => _data;

        /// <summary>
        /// True for an empty list and also when every replicate is flagged, so callers cannot tell
        /// these two cases apart.
        /// </summary>
        public bool EmptyOrFlagged => Data.Count(replicate => !replicate.IsFlagged) == 0;

        /// <summary>
        /// Example: replicates 2, flagged, 4 give (2 + 4) / 2 = 3. When no replicate is unflagged
        /// the result is NaN, because Average() would throw on an empty sequence.
        /// </summary>
        public double Average => EmptyOrFlagged ? double.NaN : Data.Where(replicate => !replicate.IsFlagged).Select(replicate => replicate.Value).Average();

        public double CalcValue { get => _calcValue; set => _calcValue = value; }
    }

    public class SampleReplicateInfo
    {
        readonly double _parameter;
        readonly int _zContainerIndex;
        readonly int _zPositionIndex;
        readonly bool _isFlagged;
        readonly double _value;
        double _calcValue;

        public SampleReplicateInfo(int zContainerIndex, int zPositionIndex, Position1D<double> position, double parameter = 0)
        {
            _zContainerIndex = zContainerIndex;
            _zPositionIndex = zPositionIndex;
            bool flagged = position.IsFlaggedOrEmpty();
            _isFlagged = flagged;
            // The position is indexed only when it is neither flagged nor empty, so an empty
            // position is never read.
            _value = flagged ? double.NaN : position[0].Value;
            _parameter = parameter;
        }

        public double Parameter => _parameter;

        public int ZContainerIndex => _zContainerIndex;

        public int ZPositionIndex => _zPositionIndex;

        public bool IsFlagged => _isFlagged;

        public double Value => _value;

        public double CalcValue { get => _calcValue; set => _calcValue = value; }
    }
}
