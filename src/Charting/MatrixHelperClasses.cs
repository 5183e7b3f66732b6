using NormeRex.Data.Pmc;
using NormeRex.PlugIns.CalculationLogging;
using System;

namespace Charting
{

    /// <summary>
    /// Class representing a single matrix column or row, i.e. 1D array of values, with its name and units 
    /// </summary>
    class DataSeries
    {
        #region private fields
        /// <summary>
        /// Set once in the constructor. The instance is held as given, so changes to that matrix
        /// show through here.
        /// </summary>
        readonly Matrix1D<double> _data;
        readonly string _name;
        readonly string _units;
        #endregion private fields

        #region public fields

        internal Matrix1D<double> Data
        {
            get { return _data; }
        }

        public string Name
        {
            get{ return _name; }
        }

        /// <summary>
        /// Private, so outside code reaches the units only through GetDisplayName.
        /// </summary>
        string Units
        {
            get { return _units; }
        }

        public DataSeries(Matrix1D<double> dataAtDimension, string dimensionName, string dimensionUnits)
        {
            _data = dataAtDimension;
            _name = dimensionName;
            _units = dimensionUnits;
        }
        #endregion public fields

        public string GetDisplayName()
        {
            // Units go on their own line in brackets, so "Mass" with "mg" shows as "Mass", a new
            // line, then "(mg)". Null or empty units show the name alone.
            return string.IsNullOrEmpty(Units) ? Name :  Name + Environment.NewLine + "(" + Units + ")";
        }
    }

    /// <summary>
    /// Class representing a single data point with its id, coordinates and colour.
    /// </summary>
    class ColouredDataPoint
    {
        #region public fields

        public int Id { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        /// <summary>
        /// Holds the colour as text. Nothing here checks its format.
        /// </summary>
        public string Colour { get; set; }
        #endregion public fields


    }
}
