/*
 * Turns a sample's data into report cells, mostly through thin evaluator classes that pass their
 * context, matrix and index straight to a base class. Some evaluators call the base FormatSample
 * and then reshape its result: one collapses the values into a single comma-separated rep, others
 * pass it through replicate highlighting. PositionCellEvaluatorBase reads a three-dimensional
 * matrix. It turns each requested position into a PositionEntry of PointValues, then renders those
 * entries as heatmap strings or XY point lists, depending on Context.ScanDataDisplayType. The
 * matrix must convert to Matrix3D<double>, or formatting throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.CellEvaluation;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using CultureDefaults = Charting.CultureHolder;

namespace CellFormatters
{
    class DefaultCellEvaluator : SampleLabelEvaluatorBase
    {
        public DefaultCellEvaluator(ICellEvaluatorContext context, IMatrixFacade matrix, int index)
            : base(context, matrix, index) { }
    }

    class PlainCellEvaluator : ValueCellFormatter
    {
        public PlainCellEvaluator(ICellEvaluatorContext context, IMatrixFacade matrix, int index)
            : base(context, matrix, index) { }
    }

    class IndexedCellEvaluator : PositionCellFormatter
    {
        public IndexedCellEvaluator(ICellEvaluatorContext context, IMatrixFacade matrix, int index)
            : base(context, matrix, index) { }
    }

    class PositionCellEvaluator : PositionCellEvaluatorBase
    {
        public PositionCellEvaluator(ICellEvaluatorContext context, IMatrixFacade matrix, int index)
            : base(context, matrix, index) { }
    }

    class DistinctValueCellEvaluator : ValueCellFormatter
    {
        public DistinctValueCellEvaluator(ICellEvaluatorContext context, IMatrixFacade matrix, int index)
            : base(context, matrix, index) { }

        public override Cell FormatSample(SampleInfo sampleInfo)
        {
            return CombineDistinctValues(base.FormatSample(sampleInfo));
        }

        /// <summary>
        /// Reps with null or empty values are dropped and duplicates are removed with default
        /// string equality, so values "a", "", "a", "b" become one rep built from "a" and "b". Only
        /// RowBackgroundColor is copied from the incoming cell; every other cell property takes its
        /// default.
        /// </summary>
        private static Cell CombineDistinctValues(Cell cell)
        {
            var reps = cell.Reps;
            var csv = CsvFormatter.ConvertToCsv(reps.Where(rep => !string.IsNullOrEmpty(rep.Value)).Select(rep => rep.Value).Distinct(), CultureDefaults.Culture);
            return new Cell { Reps = new List<Rep> { new Rep(csv, false, true) }, RowBackgroundColor = cell.RowBackgroundColor };
        }
    }

    /// <summary>
    /// Immutable holder that pairs a sample with its z position indices, a value and a validity
    /// flag, all fixed at construction.
    /// </summary>
    class SampleEntry<TValue>
    {
        private readonly SampleInfo sampleInfo;
        private readonly IReadOnlyList<int> zPositionIndices;
        private readonly TValue value;
        private readonly bool isValid;

        public SampleEntry(SampleInfo sampleInfo, IReadOnlyList<int> zPositionIndices, TValue value, bool isValid)
        {
            this.sampleInfo = sampleInfo;
            this.zPositionIndices = zPositionIndices;
            this.value = value;
            this.isValid = isValid;
        }

        public SampleInfo SampleInfo
        {
            get
            {
                return sampleInfo;
            }
        }

        public IReadOnlyList<int> ZPositionIndices
        {
            get
            {
                return zPositionIndices;
            }
        }

        public TValue Value
        {
            get
            {
                return value;
            }
        }

        public bool IsValid
        {
            get
            {
                return isValid;
            }
        }
    }

    /// <summary>
    /// The subclass supplies the matrix through GetMatrix and the sample's positions through
    /// GetSamplePositions; this class handles the conversion to three dimensions and the rendering.
    /// </summary>
    internal abstract class PositionCellEvaluatorBase : CellEvaluatorBase
    {
        protected PositionCellEvaluatorBase(ICellEvaluatorContext context, IMatrixFacade matrix, int index)
            : base(context, matrix, index) { }

        /// <summary>
        /// Builds one entry per position index in the order GetSamplePositions returns them, so the
        /// reps in the cell keep that order.
        /// </summary>
        public override Cell FormatSample(SampleInfo sampleInfo)
        {
            var positions = GetSamplePositions(sampleInfo);
            var matrix = Matrix3DCast.AsMatrix3D(GetMatrix());
            if (matrix == null) throw new ArgumentNullException("matrix");
            return FormatPositions(matrix, positions);
        }

        /// <summary>
        /// Always returns a heatmap rep for the single position, whatever ScanDataDisplayType is
        /// set to.
        /// </summary>
        public override Rep FormatPosition(int zPositionIndex)
        {
            var matrix = Matrix3DCast.AsMatrix3D(GetMatrix());
            if (matrix == null) throw new ArgumentNullException("matrix");
            var position = matrix[zPositionIndex];
            var entry = CreateEntry(position, matrix.PositionWidth);
            return CreateHeatmapRep(entry);
        }

        private Cell FormatPositions(Matrix3D<double> matrix, IEnumerable<int> positionIndices)
        {
            var entries = positionIndices.Select(positionIndex => CreateEntry(matrix[positionIndex], matrix.PositionWidth)).ToList();
            return CreateCell(entries);
        }

        /// <summary>
        /// A position with no points still yields an entry: it holds one NaN placeholder with no
        /// value and is marked as flagged, so every position gets at least one rendered value.
        /// </summary>
        private PositionEntry CreateEntry(Position3D<double> position, int positionWidth)
        {
            var entry = new PositionEntry { PositionWidth = positionWidth };
            if (!position.HasPoints)
            {
                entry.Value.Add(new PointValue(double.NaN, false, false));
                entry.IsPositionFlagged = true;
                return entry;
            }
            // For positions that have points, the position's own flag is kept and each point gets
            // one PointValue, so the entry has as many values as the position has points.
            entry.IsPositionFlagged = position.IsFlagged;
            var points = position.Select(point => point).ToList();
            foreach (var point in points)
            {
                // A point without a value becomes NaN, unflagged and without a value, so the
                // point's own flag is not carried for it.
                var pointValue = !point.HasValue
                                     ? new PointValue(double.NaN, false, false)
                                     : new PointValue(point.Z, point.IsFlagged, true);
                entry.Value.Add(pointValue);
            }
            return entry;
        }

        /// <summary>
        /// ThumbPlot gives heatmap reps, Plurals gives XY reps, and Spectrum gives XY reps that
        /// also carry the position width; any other display type throws.
        /// </summary>
        private Cell CreateCell(IEnumerable<PositionEntry> entries)
        {
            switch (Context.ScanDataDisplayType)
            {
                case ScanDataDisplayType.ThumbPlot:
                {
                    return CreateHeatmapCell(entries);
                }
                case ScanDataDisplayType.Plurals:
                {
                    return new Cell { Type = RepDataType.ListXY, Reps = entries.Select(CreateXYRep).ToList() };
                }
                case ScanDataDisplayType.Spectrum:
                {
                    return new Cell { Type = RepDataType.ListXY, Reps = entries.Select(CreateEventGraphRep).ToList() };
                }
                default:
                {
                    throw new ArgumentOutOfRangeException("ScanDataDisplayType", Context.ScanDataDisplayType, Charting.TextValueHolder.TextValue);
                }
            }
        }

        private Cell CreateHeatmapCell(IEnumerable<PositionEntry> entries)
        {
            return new Cell { Type = RepDataType.Heatmap, Reps = entries.Select(CreateHeatmapRep).ToList() };
        }

        /// <summary>
        /// The values are joined with a plain comma whatever the culture, and the entry's flag and
        /// width are copied onto the rep. For example, three points where only the second is
        /// flagged give "v1,NaN,v3", where v1 and v3 are the formatted Z values.
        /// </summary>
        private Rep CreateHeatmapRep(PositionEntry entry)
        {
            var values = entry.Value.Select(pointValue => FormatHeatmapValue(pointValue)).ToList();
            var joined = string.Join(",", values);
            return new Rep(joined, entry.IsPositionFlagged) { PositionWidth = entry.PositionWidth };
        }

        private Rep CreateXYRep(PositionEntry entry)
        {
            var points = entry.Value.Select(pointValue => CreatePoint(pointValue)).ToList();
            return Rep.CreateXYRep(points, entry.IsPositionFlagged, true);
        }

        private Rep CreateEventGraphRep(PositionEntry entry)
        {
            var rep = CreateXYRep(entry);
            rep.PositionWidth = entry.PositionWidth;
            return rep;
        }

        private string FormatHeatmapValue(PointValue pointValue)
        {
            // A flagged point is written as the literal "NaN" and is never formatted; an unflagged
            // point goes through ThumbPlotFormatting, even when it is a NaN placeholder.
            return !pointValue.IsFlagged ? DoubleFormatting.Format(pointValue.Z, ThumbPlotFormatting, CultureDefaults.Culture) : "NaN";
        }

        /// <summary>
        /// The X text is always empty, and Y is Z formatted with NumericalFormatting; the point's
        /// flag and value presence travel with it.
        /// </summary>
        private Rep.Point CreatePoint(PointValue pointValue)
        {
            return new Rep.Point(string.Empty, DoubleFormatting.Format(pointValue.Z, NumericalFormatting, CultureDefaults.Culture), pointValue.IsFlagged,
                                 pointValue.HasValue);
        }

        /// <summary>
        /// Mutable entry filled by CreateEntry; Value holds one PointValue per point, or the single
        /// placeholder for an empty position.
        /// </summary>
        private class PositionEntry
        {
            private bool isPositionFlagged;
            private int positionWidth;
            private readonly List<PointValue> values = new List<PointValue>();

            public List<PointValue> Value
            {
                get
                {
                    return values;
                }
            }

            public bool IsPositionFlagged
            {
                get
                {
                    return isPositionFlagged;
                }
                set
                {
                    isPositionFlagged = value;
                }
            }

            public int PositionWidth
            {
                get
                {
                    return positionWidth;
                }
                set
                {
                    positionWidth = value;
                }
            }
        }

        /// <summary>
        /// Z is NaN whenever HasValue is false, because CreateEntry builds placeholders that way.
        /// </summary>
        private class PointValue
        {
            private readonly bool isFlagged;
            private readonly bool hasValue;
            private readonly double z;

            public PointValue(double z, bool isFlagged, bool hasValue)
            {
                this.z = z;
                this.isFlagged = isFlagged;
                this.hasValue = hasValue;
            }

            public bool IsFlagged
            {
                get
                {
                    return isFlagged;
                }
            }

            public bool HasValue
            {
                get
                {
                    return hasValue;
                }
            }

            public double Z
            {
                get
                {
                    return z;
                }
            }
        }
    }

    /// <summary>
    /// The base result here comes from the SampleLabelEvaluatorBase chain behind
    /// DefaultCellEvaluator, and highlighting is applied after it.
    /// </summary>
    class TransformingCellEvaluator : DefaultCellEvaluator
    {
        public TransformingCellEvaluator(ICellEvaluatorContext context, IMatrixFacade matrix, int index)
            : base(context, matrix, index) { }

        public override Cell FormatSample(SampleInfo sampleInfo)
        {
            return HighlightInconsistentReplicates(base.FormatSample(sampleInfo));
        }
    }

    /// <summary>
    /// Same post-processing as TransformingCellEvaluator, but applied to ValueCellFormatter output
    /// instead of the sample-label output.
    /// </summary>
    class RowCellEvaluator : ValueCellFormatter
    {
        public RowCellEvaluator(ICellEvaluatorContext context, IMatrixFacade matrix, int index)
            : base(context, matrix, index) { }

        public override Cell FormatSample(SampleInfo sampleInfo)
        {
            return HighlightInconsistentReplicates(base.FormatSample(sampleInfo));
        }
    }
}
