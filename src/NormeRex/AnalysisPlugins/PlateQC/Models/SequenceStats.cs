using NormeRex.Data.Xml;

namespace NormeRex.AnalysisPlugins.PlateQC.Models
{
    /// <summary>
    /// Class contains the mean and pcv of a particular row or col.
    /// </summary>
    public class SequenceStats
    {        
        public SequenceStats(string mean, string coeffOfVariation, StockImageType stockImage)
        {
            Mean = mean;
            Pcv = coeffOfVariation;
            StockImage = stockImage;
        }

        /// <summary>
        /// StockImage is NoImage (no pass or fail mark) when this overload is used.
        /// </summary>
        public SequenceStats(string mean, string coeffOfVariation)
        {
            Mean = mean;
            Pcv = coeffOfVariation;
            StockImage = StockImageType.NoImage;
        }
        
        /// <summary>
        /// Leaves every value unset so the properties can be filled later.
        /// </summary>
        public SequenceStats()
        {            
            // Do nothing
        }

        /// <summary>
        /// Gets or sets the mean value.
        /// </summary>
        public string Mean
        {
            get { return _mean; }
            set { _mean = value; }
        }

        /// <summary>
        /// Gets or sets the Percent Coefficient of Variation.
        /// </summary>
        public string Pcv
        {
            get { return _pcv; }
            set { _pcv = value; }
        }

        /// <summary>
        /// Gets or sets the StockImage.
        /// </summary>
        public StockImageType StockImage
        {
            get { return _stockImage; }
            set { _stockImage = value; }
        }
        private string _mean;
        private string _pcv;
        private StockImageType _stockImage;
    }
}
