using NormeRex.Data.Xml;

namespace NormeRex.AnalysisPlugins.PlateQC.Models
{
    /// <summary>
    /// Represents the Row Data for the Differences Groups Table
    /// </summary>
    public class DifferenceGroupTableRowInfo
    {
        /// <summary>
        /// Parameterless so rows can be created and filled through the property setters.
        /// </summary>
        public DifferenceGroupTableRowInfo()
        {
        }

        /// <summary>
        /// Gets the Color of the Dot indicator of the group.
        /// </summary>
        public string Color
        {
            get { return _color; }
            set { _color = value; }
        }

        /// <summary>
        /// The name of the sample
        /// </summary>
        public string Sample
        {
            get { return _sample; }
            set { _sample = value; }
        }

        /// <summary>
        /// Well value, for particular sample
        /// </summary>
        public string Well
        {
            get { return _well; }
            set { _well = value; }
        }

        /// <summary>
        /// All the measurement values
        /// </summary>
        public string Measurements
        {
            get { return _measurements; }
            set { _measurements = value; }
        }

        /// <summary>
        /// The Difference from the mean.
        /// </summary>
        public string Difference
        {
            get { return _difference; }
            set { _difference = value; }
        }

        /// <summary>
        /// Warning icon if value not within threshold
        /// </summary>
        public StockImageType StockImage
        {
            get { return _stockImage; }
            set { _stockImage = value; }
        }
        private string _color;
        private string _sample;
        private string _well;
        private string _measurements;
        private string _difference;
        private StockImageType _stockImage;
    }
}
