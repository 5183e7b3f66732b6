namespace NormeRex.CurveFits.BestFit
{
    /// <summary>
    /// Builds Search instances from a BestFitSearch definition read from a file path or an XML
    /// string. All members are static.
    /// </summary>
    public class SearchFactory
    {
        public SearchFactory()
        {
        }

        /// <summary>
        /// Instantiate a <see cref="Search"/> from an Xml Best Fit Search File and custom <see cref="ScoreMethod"/>.
        /// Must define all custom user-defined curve fits and their calculators in the scsoremethod's <see cref="ScoreMethod.UserDefinedExpressionFactory"/>.
        /// This icludes custom components of the search file.
        /// </summary>
        public static Search CreateSearch(string bestFitSearchFilePath, ScoreMethod scoreMethod)
        {
            // Only this overload takes a caller-supplied score method. The others leave Search to
            // choose its own.
            return new Search(ReadSearchFile(bestFitSearchFilePath), scoreMethod);
        }

        /// <summary>
        /// Instantiate a <see cref="Search"/> from an Xml Best Fit Search File.
        /// Will instantiate a <see cref="DefaultScoreMethod"/> and pass that default method to underlying <see cref="MethodEstimate"/> instances.
        /// Must define all custom user-defined curve fits and their calculators in the scsoremethod's <see cref="ScoreMethod.UserDefinedExpressionFactory"/>.
        /// This icludes custom components of the search file.
        /// </summary>
        public static Search CreateSearch(string bestFitSearchFilePath)
        {
            return new Search(ReadSearchFile(bestFitSearchFilePath));
        }

        /// <summary>
        /// Instantiate a <see cref="Search"/> from an xml representation of a search file.
        /// Will instantiate a <see cref="DefaultScoreMethod"/> and pass that default method to underlying <see cref="MethodEstimate"/> instances.
        /// </summary>
        /// <param name="xml">Xml string representing a BestFitSearch</param>
        public static Search CreateSearchFromXml(string xml)
        {
            // Disposing the reader ends its use with deserialization. The Search holds only the
            // deserialized object.
            using (var sr = new System.IO.StringReader(xml))
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(BestFitSearch));
                // The "as" cast yields null when the root is not a BestFitSearch, and that null is
                // passed on to Search.
                var res = serializer.Deserialize(sr) as BestFitSearch;
                return new Search(res);
            }
        }

        private static BestFitSearch ReadSearchFile(string bestFitSearchFilePath)
        {
            // Checking existence first gives a FileNotFoundException naming the path before any
            // reader is opened.
            if (!System.IO.File.Exists(bestFitSearchFilePath))
                throw new System.IO.FileNotFoundException($"BestFitSearch file not found at {bestFitSearchFilePath}");
            return DeserializeFile(bestFitSearchFilePath);
        }

        private static BestFitSearch DeserializeFile(string path)
        {
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(BestFitSearch));
            using (var sw = new System.IO.StreamReader(path))
            {
                // The direct cast throws on a wrong root type, unlike the string overload, so the
                // two entry points fail differently.
                return (BestFitSearch)serializer.Deserialize(sw);
            }
        }
    }
}
