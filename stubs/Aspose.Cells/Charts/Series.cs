// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System;
using System.Collections;
using System.Collections.Generic;
using Aspose.Cells.Drawing;

namespace Aspose.Cells.Charts
{
    /// <summary>The series of a chart.</summary>
    public class SeriesCollection : IEnumerable<Series>
    {
        private readonly Chart chart;
        private readonly List<Series> series = new List<Series>();

        internal SeriesCollection(Chart chart)
        {
            this.chart = chart;
        }

        public Series this[int index] => this.series[index];

        /// <summary>
        /// Adds a series whose values are the cells of the area (e.g. "$B$2:$B$9"); gives its
        /// index. <paramref name="isVertical"/> tells that one series runs down a column.
        /// </summary>
        public int Add(string area, bool isVertical)
        {
            this.series.Add(new Series(this.chart, area, this.series.Count) { IsVerticalValues = isVertical });
            return this.series.Count - 1;
        }

        public IEnumerator<Series> GetEnumerator() => this.series.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }

    /// <summary>One series of a chart: the cell ranges of its values and x values, and its look.</summary>
    public class Series
    {
        private readonly Chart chart;

        internal Series(Chart chart, string values, int index)
        {
            this.chart = chart;
            this.Values = values;
            this.Points = new ChartPointCollection(this);
            this.LegendEntry = new LegendEntry();
            this.Type = chart.Type;
        }

        internal bool IsVerticalValues { get; set; }

        /// <summary>The cell range of the values (y).</summary>
        public string Values { get; set; }

        /// <summary>The cell range of the x values (or categories).</summary>
        public string XValues { get; set; }

        public string Name { get; set; }

        public ChartType Type { get; set; }

        public Line Border { get; } = new Line();

        /// <summary>The series line (the same line as <see cref="Border"/>).</summary>
        public Line Line => this.Border;

        public Area Area { get; } = new Area();

        public Marker Marker { get; } = new Marker();

        public ChartMarkerType MarkerStyle
        {
            get => this.Marker.MarkerStyle;
            set => this.Marker.MarkerStyle = value;
        }

        public int MarkerSize
        {
            get => this.Marker.MarkerSize;
            set => this.Marker.MarkerSize = value;
        }

        /// <summary>The fill colour of the markers.</summary>
        public System.Drawing.Color MarkerBackgroundColor
        {
            get => this.Marker.Area.ForegroundColor;
            set => this.Marker.Area.ForegroundColor = value;
        }

        /// <summary>The outline colour of the markers.</summary>
        public System.Drawing.Color MarkerForegroundColor
        {
            get => this.Marker.Border.Color;
            set => this.Marker.Border.Color = value;
        }

        public ErrorBar YErrorBar { get; } = new ErrorBar();

        public ChartPointCollection Points { get; }

        public LegendEntry LegendEntry { get; }

        internal double[] GetYValues() => ChartData.ReadNumbers(this.chart, this.Values);

        internal double[] GetXValues()
        {
            var y = this.GetYValues();
            if (string.IsNullOrEmpty(this.XValues))
            {
                var x = new double[y.Length];
                for (int i = 0; i < x.Length; i++)
                    x[i] = i + 1;
                return x;
            }

            return ChartData.ReadNumbers(this.chart, this.XValues);
        }
    }

    /// <summary>The points of a series (one a value cell), with their own fill.</summary>
    public class ChartPointCollection
    {
        private readonly Series series;
        private readonly Dictionary<int, ChartPoint> points = new Dictionary<int, ChartPoint>();

        internal ChartPointCollection(Series series)
        {
            this.series = series;
        }

        public int Count => this.series.GetYValues().Length;

        public ChartPoint this[int index]
        {
            get
            {
                if (!this.points.TryGetValue(index, out var point))
                {
                    point = new ChartPoint();
                    this.points[index] = point;
                }

                return point;
            }
        }

        /// <summary>Drops the points' own formatting.</summary>
        public void Clear()
        {
            this.points.Clear();
        }
    }

    /// <summary>One point of a series.</summary>
    public class ChartPoint
    {
        public Area Area { get; } = new Area();
    }

    /// <summary>The marker of the points of a series.</summary>
    public class Marker
    {
        public ChartMarkerType MarkerStyle { get; set; } = ChartMarkerType.Automatic;

        public int MarkerSize { get; set; } = 7;

        public Area Area { get; } = new Area();

        public Line Border { get; } = new Line();
    }

    /// <summary>The error bars of a series; custom ones take their sizes from cell ranges.</summary>
    public class ErrorBar : Line
    {
        public ErrorBarType Type { get; set; }

        public ErrorBarDisplayType DisplayType { get; set; }

        public string PlusValue { get; set; }

        public string MinusValue { get; set; }

        public bool ShowMarkerTTop { get; set; }

        public LineCapType CapType { get; set; }
    }

    /// <summary>The legend entry of a series.</summary>
    public class LegendEntry
    {
        public bool IsDeleted { get; set; }

        public bool IsTextNoFill { get; set; }

        public BackgroundMode BackgroundMode { get; set; }

        public Font Font { get; } = new Font();
    }
}
