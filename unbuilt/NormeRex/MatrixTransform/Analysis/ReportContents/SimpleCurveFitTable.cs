/*
 * Curve fit table for reports. It holds headers, formatting choices for values and errors, column
 * captions, and two dictionaries of columns keyed by name, one of text and one of numbers.
 * SetProperty lets callers assign any public property by its name at runtime.
 */
using System;
using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.Analysis.ReportContents
{
    public class SimpleCurveFitTable : IReportContent
    {
        public List<string> Headers                                { get; set; } = new List<string>();
        public bool FirstRowIsBold                                 {get; set;}
        public string ValueFormattingType                          {get; set;}
        public byte ValueFormattingPrecision                       {get; set;}
        public string ErrorFormattingType                          {get; set;}
        public byte ErrorFormattingPrecision                       {get; set;}
        public List<string> FormatParametersOrder                  {get; set;}
        public BaseReportElementWithIdElementAlignment? ElementAlignment { get; set; }
        public string                                              Title {get;set;}
        /// <summary>
        /// These captions are public fields with default text, not properties, so SetProperty
        /// cannot change them and returns false for their names.
        /// </summary>
        public string                                              CoefficientParametersName = "Parameters";
        public string                                              CoefficientDescriptionName = "Description";
        public string                                              CoefficientErrorValuesName = "Error Values";
        public string                                              GoodnessParameterName = "Short name";
        public string                                              SimpleTableValuesName = "Values";

        /// <summary>
        /// Both dictionaries start empty but are settable, so a caller or SetProperty can replace
        /// them, including with null.
        /// </summary>
        public Dictionary<string, List<string>>   StringColumns { get; set; }

        public Dictionary<string, List<double>>   DoublesColumns   { get; set; }

        public SimpleCurveFitTable(string id)
        {
            ID = id;

            StringColumns = new Dictionary<string, List<string>>();
            DoublesColumns = new Dictionary<string, List<double>>();
        }

        /// <summary>
        /// Finds a public instance property by exact name through reflection and assigns the value.
        /// It returns false when the name is unknown or names a field, or when the value has the
        /// wrong type, because every exception is caught. For example, "ValueFormattingPrecision"
        /// with (byte)3 returns true, while the int 3 returns false, because reflection does not
        /// convert int to byte.
        /// </summary>
        public bool SetProperty(string name, object value)
        {
            try
            {
                var property = GetType().GetProperty(name);
                property.SetValue(this, value, null);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public int TransformNumber { get; set; }
        public int PlateIndex { get; set; }

        public string ID { get; set; }
    }
}
