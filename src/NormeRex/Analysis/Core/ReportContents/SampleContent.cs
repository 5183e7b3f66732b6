/*
 * Builds a sample table for a report from one SampleTableRow per SampleInfo key, a list of column
 * headers, and flags for drawing sample icons. Callers reach rows through the indexer, which
 * creates an empty row the first time a sample is read. They then append SampleContentColumn cells
 * to that row's Columns list. Each cell pairs a header id with either a number or a text value.
 */
using NormeRex.Analysis.Core.ReportContents;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using System.Collections.Generic;

namespace NormeRex.Analysis.Core.ReportContents
{
    public class SampleContent : IReportContent
    {
        private int mUTransformNumber;
        private int mZPlateIndex;
        private string mId;

        private bool incSampleIcons;
        private ShapeIconType sampleIconType;

        public SampleContent(string id)
        {
            ID = id;
        }

        public int UTransformNumber { get => mUTransformNumber; set => mUTransformNumber = value; }
        public int ZPlateIndex { get => mZPlateIndex; set => mZPlateIndex = value; }
        public string ID { get => mId; set => mId = value; }

        /// <summary>
        /// Counts every stored row, including rows that exist only because the indexer getter was
        /// read.
        /// </summary>
        public int RowCount => _Samples.Count;

        public IEnumerable<SampleInfo> Samples => _Samples.Keys;

        /// <summary>
        /// Reading an unknown sample adds and returns a new empty row, so a plain lookup also grows
        /// the table. Assigning stores or replaces the row for that sample, and matching uses the
        /// key equality of SampleInfo.
        /// </summary>
        public SampleTableRow this[SampleInfo sample]
        {
            get
            {
                if (!_Samples.ContainsKey(sample))
                {
                    _Samples.Add(sample, new SampleTableRow());
                }

                return _Samples[sample];
            }
            set { _Samples[sample] = value; }
        }

        private readonly Dictionary<SampleInfo, SampleTableRow> _Samples = new Dictionary<SampleInfo, SampleTableRow>();

        /// <summary>
        /// One table cell, whose constructor fixes IsDouble. The double constructor leaves
        /// StringValue null and the string one leaves DoubleValue at 0, so readers must check
        /// IsDouble before picking a value.
        /// </summary>
        public class SampleContentColumn
        {
            private readonly string mHeaderId;
            private bool isError;
            private readonly bool mIsDouble;
            private readonly double mDoubleValue;
            private readonly string mStringValue;
            private string background;
            private string foreground;
            private StockImageType? stockImage;

            public SampleContentColumn(string headerId, double doubleValue)
            {
                mHeaderId = headerId;
                mIsDouble = true;
                mDoubleValue = doubleValue;
            }

            public SampleContentColumn(string headerId, string stringValue)
            {
                mHeaderId = headerId;
                mIsDouble = false;
                mStringValue = stringValue;
            }

            public string HeaderId => mHeaderId;
            public bool IsDouble => mIsDouble;

            public double DoubleValue => mDoubleValue;

            public string StringValue => mStringValue;

            /// <summary>
            /// IsError, the two colours and StockImage can still change after construction, unlike
            /// the header and the value.
            /// </summary>
            public bool IsError { get => isError; set => isError = value; }

            public string Background { get => background; set => background = value; }

            public string Foreground { get => foreground; set => foreground = value; }

            public StockImageType? StockImage { get => stockImage; set => stockImage = value; }
        }

        public class SampleTableRow
        {
            private string mSampleIconColor;
            private string mBackground;

            /// <summary>
            /// This readonly list is handed out directly through Columns, so cells are added to it
            /// in place and keep the order in which they were added.
            /// </summary>
            private readonly List<SampleContentColumn> _Columns = new List<SampleContentColumn>();

            public string SampleIconColor
            {
                get { return mSampleIconColor; }
                set { mSampleIconColor = value; }
            }

            public string Background
            {
                get { return mBackground; }
                set { mBackground = value; }
            }

            public List<SampleContentColumn> Columns
            {
                get { return _Columns; }
            }
        }

        public class SampleContentHeader
        {
            private string mId;
            private string mName;
            /// <summary>
            /// A header starts out included unless a caller sets Included to false.
            /// </summary>
            private bool included = true;

            public SampleContentHeader(string id, string name)
            {
                Id = id;
                Name = name;
            }

            public string Id { get => mId; set => mId = value; }
            public string Name { get => mName; set => mName = value; }
            public bool Included { get => included; set => included = value; }
        }

        public bool IncludeSampleIcons { get => incSampleIcons; set => incSampleIcons = value; }
        public ShapeIconType SampleIconType { get => sampleIconType; set => sampleIconType = value; }
        /// <summary>
        /// The header list is handed out directly and cannot be replaced, only edited.
        /// </summary>
        public List<SampleContentHeader> Headers { get => headers; }
        private readonly List<SampleContentHeader> headers = new List<SampleContentHeader>();
    }
}
