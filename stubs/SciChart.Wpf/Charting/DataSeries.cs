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
    }

    public class XyDataSeries<TX, TY> : DataSeries<TX, TY>
        where TX : IComparable
        where TY : IComparable
    {
        public void Append(TX x, TY y)
        {
            AppendPoint(x, y);
        }
    }
}
