/*
 * Holds the settings for one report chart as plain mutable properties: titles, axis types and log
 * bases, x range, type, size, customization and the series to draw. Every property reads or writes
 * its backing field directly with no validation or side effects, so properties can be set in any
 * order and the last write wins. Series can be held as one flat list, or grouped into named sets
 * through the nested SeparateChartSeriesModel, which copies its input on construction.
 */
using System;
using System.Collections.Generic;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Data.Roslyn;
using NormeRex.Data.Xml;
using CustomizableChartType = NormeRex.Data.CustomizableChartType;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Core.ReportContents
{
    public class ChartContent : IReportContent
    {
        private string chartTitle;

        private string xAxisTitle;

        private ChartAxisType xAxisType;

        private string yAxisTitle;

        private ChartAxisType yAxisType;

        /// <summary>
        /// Nothing here checks that XMin is below XMax; the two bounds are stored independently.
        /// </summary>
        private double xMax;

        private double xMin;

        /// <summary>
        /// Defaults to 0 until assigned, as do the other numeric fields.
        /// </summary>
        private double xAxisLogBase;

        private double yAxisLogBase;

        private bool calcYMin;

        private bool plotSeparateCharts;

        /// <summary>
        /// Stays null until assigned; unlike series and evaluationPoints it has no default
        /// instance.
        /// </summary>
        private SeparateChartSeriesModel[] separateChartSeries;

        /// <summary>
        /// Null means no value was given, which is distinct from 0.
        /// </summary>
        private int? rowSpaceAfter;

        private ReportChartType type;

        /// <summary>
        /// Null leaves the size unspecified rather than selecting any ReportChartSize value.
        /// </summary>
        private ReportChartSize? size;

        private CustomizableChartType customizableChartType;

        private ChartCustomization chartCustomization;

        private int uTransformNumber;

        private int zPlateIndex;

        private string id;

        /// <summary>
        /// Starts as an empty list, so callers can enumerate or append to Series without a null
        /// check unless the setter replaces it.
        /// </summary>
        private List<ReportChartSeries> series = new List<ReportChartSeries>();

        /// <summary>
        /// Also starts empty, for the same reason as series.
        /// </summary>
        private List<EvaluationPoint> evaluationPoints = new List<EvaluationPoint>();

        public string ChartTitle
        {
            get
            {
                return this.chartTitle;
            }
            set
            {
                this.chartTitle = value;
            }
        }

        public string XAxisTitle
        {
            get
            {
                return this.xAxisTitle;
            }
            set
            {
                this.xAxisTitle = value;
            }
        }

        public ChartAxisType XAxisType
        {
            get
            {
                return this.xAxisType;
            }
            set
            {
                this.xAxisType = value;
            }
        }

        public string YAxisTitle
        {
            get
            {
                return this.yAxisTitle;
            }
            set
            {
                this.yAxisTitle = value;
            }
        }

        public ChartAxisType YAxisType
        {
            get
            {
                return this.yAxisType;
            }
            set
            {
                this.yAxisType = value;
            }
        }

        public double XMax
        {
            get
            {
                return this.xMax;
            }
            set
            {
                this.xMax = value;
            }
        }

        public double XMin
        {
            get
            {
                return this.xMin;
            }
            set
            {
                this.xMin = value;
            }
        }

        public double XAxisLogBase
        {
            get
            {
                return this.xAxisLogBase;
            }
            set
            {
                this.xAxisLogBase = value;
            }
        }

        public double YAxisLogBase
        {
            get
            {
                return this.yAxisLogBase;
            }
            set
            {
                this.yAxisLogBase = value;
            }
        }

        public bool CalcYMin
        {
            get
            {
                return this.calcYMin;
            }
            set
            {
                this.calcYMin = value;
            }
        }

        /// <summary>
        /// The getter returns the stored list itself, so adding series through it changes this
        /// chart; the setter accepts null, which replaces the empty default.
        /// </summary>
        public List<ReportChartSeries> Series
        {
            get
            {
                return this.series;
            }
            set
            {
                this.series = value;
            }
        }

        public bool PlotSeparateCharts
        {
            get
            {
                return this.plotSeparateCharts;
            }
            set
            {
                this.plotSeparateCharts = value;
            }
        }

        public SeparateChartSeriesModel[] SeparateChartSeries
        {
            get
            {
                return this.separateChartSeries;
            }
            set
            {
                this.separateChartSeries = value;
            }
        }

        public int? RowSpaceAfter
        {
            get
            {
                return this.rowSpaceAfter;
            }
            set
            {
                this.rowSpaceAfter = value;
            }
        }

        public ReportChartType Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }

        public ReportChartSize? Size
        {
            get
            {
                return this.size;
            }
            set
            {
                this.size = value;
            }
        }

        /// <summary>
        /// Internal, so only code in the same assembly can read or replace the points; like Series,
        /// the getter hands out the stored list and not a copy.
        /// </summary>
        internal List<EvaluationPoint> EvaluationPoints
        {
            get
            {
                return this.evaluationPoints;
            }
            set
            {
                this.evaluationPoints = value;
            }
        }

        public CustomizableChartType CustomizableChartType
        {
            get
            {
                return this.customizableChartType;
            }
            set
            {
                this.customizableChartType = value;
            }
        }

        public ChartCustomization ChartCustomization
        {
            get
            {
                return this.chartCustomization;
            }
            set
            {
                this.chartCustomization = value;
            }
        }

        public int UTransformNumber
        {
            get
            {
                return this.uTransformNumber;
            }
            set
            {
                this.uTransformNumber = value;
            }
        }

        public int ZPlateIndex
        {
            get
            {
                return this.zPlateIndex;
            }
            set
            {
                this.zPlateIndex = value;
            }
        }

        public string ID
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        /// <summary>
        /// Pairs a name with its own list of series; the name and the list reference are fixed
        /// after construction, but the list contents stay editable through Series.
        /// </summary>
        public class SeparateChartSeriesModel : ICloneable<SeparateChartSeriesModel>
        {
            private readonly string name;

            private readonly List<ReportChartSeries> series;

            public string Name
            {
                get
                {
                    return name;
                }
            }

            public List<ReportChartSeries> Series
            {
                get
                {
                    return series;
                }
            }

            public SeparateChartSeriesModel(string name, IEnumerable<ReportChartSeries> series)
            {
                // A null sequence is rejected here, while a null name is accepted and stored as
                // is.
                if (series == null)
                {
                    throw new ArgumentNullException("series");
                }

                this.name = name;
                // Copies the input into a new list, so later changes to the caller's collection do
                // not reach this model.
                this.series = new List<ReportChartSeries>(series);
            }

            public SeparateChartSeriesModel Clone()
            {
                // MemberwiseClone is shallow, so the clone shares the same Series list instance,
                // and adding or removing a series through either object shows in both.
                return (SeparateChartSeriesModel)MemberwiseClone();
            }
        }
    }
}
