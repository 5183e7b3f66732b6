// Stand-in for SciChart's data series (SciChart.Charting.Model.DataSeries, not served): plain lists of the X and Y
// values our code appends, which it reads back; nothing is drawn from them.
namespace SciChart.Charting.Model.DataSeries
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public interface IDataSeries
    {
        IList XValues { get; }

        IList YValues { get; }

        int Count { get; }

        string SeriesName { get; set; }

        void Clear();
    }

    public abstract class DataSeries<TX, TY> : IDataSeries
        where TX : IComparable
        where TY : IComparable
    {
        private readonly List<TX> xValues = new List<TX>();
        private readonly List<TY> yValues = new List<TY>();

        public IList<TX> XValues => xValues;

        public IList<TY> YValues => yValues;

        IList IDataSeries.XValues => xValues;

        IList IDataSeries.YValues => yValues;

        public int Count => xValues.Count;

        public string SeriesName { get; set; }

        public bool AcceptsUnsortedData { get; set; }

        /// <summary>Suspends the updates of the series' chart until the returned object is disposed (the stand-in draws nothing).</summary>
        public IDisposable SuspendUpdates()
        {
            return new Suspension();
        }

        public void Clear()
        {
            xValues.Clear();
            yValues.Clear();
        }

        protected void AppendPoint(TX x, TY y)
        {
            xValues.Add(x);
            yValues.Add(y);
        }

        private sealed class Suspension : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }

    public class XyDataSeries<TX, TY> : DataSeries<TX, TY>
        where TX : IComparable
        where TY : IComparable
    {
        public void Append(TX x, TY y)
        {
            AppendPoint(x, y);
        }

        public void Append(IEnumerable<TX> x, IEnumerable<TY> y)
        {
            using (var xs = x.GetEnumerator())
            using (var ys = y.GetEnumerator())
            {
                while (xs.MoveNext() && ys.MoveNext())
                {
                    AppendPoint(xs.Current, ys.Current);
                }
            }
        }

        public void Insert(int index, TX x, TY y)
        {
            ((List<TX>)XValues).Insert(index, x);
            ((List<TY>)YValues).Insert(index, y);
        }
    }
}
