/*
 * Sample table for reports. Headers define the columns by id, and each row holds cells that point
 * back to a header through HeaderId. Sample groups and disabled column names are kept alongside.
 * Every list starts empty and is a public field, so callers build the table by adding to these
 * lists.
 */
using System.Collections.Generic;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.Analysis.ReportContents
{
    public class SampleContent : IReportContent
    {
        /// <summary>
        /// These are public fields rather than properties, so callers can replace the lists,
        /// including with null.
        /// </summary>
        public List<SampleInfo> SampleGroups;
        public List<SampleContentHeader> Headers;
        public List<SampleTableRow> Rows;
        public List<string> DisableColumns;

        public SampleContent(string id)
        {
            ID = id;
            SampleGroups   = new List<SampleInfo>();
            Headers        = new List<SampleContentHeader>();
            Rows           = new List<SampleTableRow>();
            DisableColumns = new List<string>();
        }

        public int TransformNumber { get; set; }
        public int PlateIndex { get; set; }
        public string ID { get; set; }

        public class SampleContentColumn
        {
            /// <summary>
            /// Each constructor sets IsDouble, so readers must check it before choosing DoubleValue
            /// or StringValue; the unused value keeps its default. The flag, error, colour and
            /// image marks are set afterwards.
            /// </summary>
            public SampleContentColumn(string headerId, double doubleValue)
            {
                HeaderId = headerId;
                IsDouble = true;
                DoubleValue = doubleValue;
            }
            public SampleContentColumn(string headerId, string stringValue)
            {
                HeaderId = headerId;
                IsDouble = false;
                StringValue = stringValue;
            }

            public string HeaderId { get; set; }
            public bool IsDouble { get; set; }
            public double DoubleValue { get; set; }
            public string StringValue { get; set; }
            public bool IsFlagged { get; set; }
            public bool IsError { get; set; }
            public string Background { get; set; }
            public string Foreground { get; set; }
            public StockImageType? StockImage { get; set; }
        }

        public class SampleTableRow
        {
            public string Background { get; set; }

            /// <summary>
            /// Columns is get-only and starts empty, so cells are added to the existing list.
            /// </summary>
            public List<SampleContentColumn> Columns { get; } = new List<SampleContentColumn>();
        }

        public class SampleContentHeader
        {
            /// <summary>
            /// Headers start included. Setting Included to false marks a header as excluded while
            /// leaving it in the list.
            /// </summary>
            public bool Included { get; set; } = true;

            public SampleContentHeader(string id, string name)
            {
                Id = id;
                Name = name;
            }

            public string Id { get; set; }
            public string Name { get; set; }
        }
    }
}
