// Stand-in for SciChart's ranges (SciChart.Data.Model, not served): an axis range of comparable values.
namespace SciChart.Data.Model
{
    using System;

    public interface IRange
    {
        IComparable Min { get; set; }

        IComparable Max { get; set; }

        IComparable Diff { get; }

        bool IsDefined { get; }
    }
}

namespace SciChart.Data.Model.Extensions
{
    /// <summary>The namespace of SciChart's range extensions, which our code imports; it needs none of them.</summary>
    public static class RangeExtensions
    {
    }
}
