/*
 * Holds a curve fit table for a report, with named columns of strings and of doubles, headers, a
 * title, formatting settings and an optional alignment. The two column dictionaries are created in
 * the constructor and cannot be replaced. Headers and FormatParametersOrder can each be swapped
 * for a new list. SetProperty lets callers assign any public property by its name at run time.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using System;
using System.Collections.Generic;

namespace NormeRex.Analysis.Core.ReportContents
{
    public class SimpleCurveFitTable : IReportContent
    {
        private bool mFirstRowIsBold;
        private string mValueFormattingType;
        private byte mValueFormattingPrecision;
        private string mErrorFormattingType;
        private byte mErrorFormattingPrecision;
        private List<string> mFormatParametersOrder;
        private BaseReportElementWithIdElementAlignment? mElementAlignment;
        private string mTitle;
        private readonly Dictionary<string, List<string>> _StringColumns;
        private readonly Dictionary<string, List<double>> _DoublesColumns;

        private int mUTransformNumber;
        private int mZPlateIndex;
        private string mId;
        /// <summary>
        /// Starts as an empty list, unlike FormatParametersOrder, which stays null until it is set.
        /// </summary>
        private List<string> headers = new List<string>();

        public SimpleCurveFitTable(string id)
        {
            ID = id;
            _StringColumns = new Dictionary<string, List<string>>();
            _DoublesColumns = new Dictionary<string, List<double>>();
        }

        public List<string> Headers { get => headers; set => headers = value; }
        public bool FirstRowIsBold { get => mFirstRowIsBold; set => mFirstRowIsBold = value; }
        public string ValueFormattingType { get => mValueFormattingType; set => mValueFormattingType = value; }
        public byte ValueFormattingPrecision { get => mValueFormattingPrecision; set => mValueFormattingPrecision = value; }
        public string ErrorFormattingType { get => mErrorFormattingType; set => mErrorFormattingType = value; }
        public byte ErrorFormattingPrecision { get => mErrorFormattingPrecision; set => mErrorFormattingPrecision = value; }
        public List<string> FormatParametersOrder { get => mFormatParametersOrder; set => mFormatParametersOrder = value; }
        public BaseReportElementWithIdElementAlignment? ElementAlignment { get => mElementAlignment; set => mElementAlignment = value; }
        public string Title { get => mTitle; set => mTitle = value; }

        public Dictionary<string, List<string>> StringColumns => _StringColumns;
        public Dictionary<string, List<double>> DoublesColumns => _DoublesColumns;

        /// <summary>
        /// Sets a <see cref="SimpleCurveFitTable"/> property by its name.
        /// </summary>
        /// <param name="name">Name of the property.</param>
        /// <param name="value">Value of the property.</param>
        /// <returns><code>true</code> if the property exists, otherwise <code>false</code>.</returns>
        public bool SetProperty(string name, object value)
        {
            try
            {
                // GetProperty searches the public properties and matches the name with case. An
                // unknown name returns null, and the SetValue call on it then throws. A value of
                // the wrong type also throws, and so does a name such as StringColumns that has no
                // setter. For example, SetProperty("Title", 5) returns false and leaves Title
                // unchanged.
                GetType().GetProperty(name).SetValue(this, value, null); return true;
            }
            catch (Exception)
            {
                // Exceptions thrown inside a property setter end up here as well and are also
                // reported as false.
                return false;
            }
        }

        public int UTransformNumber { get => mUTransformNumber; set => mUTransformNumber = value; }
        public int ZPlateIndex { get => mZPlateIndex; set => mZPlateIndex = value; }
        public string ID { get => mId; set => mId = value; }
    }
}
