/*
 * Reads spot values back out of a Slide/Array/Spot XML document, finding each sample's Array by
 * its Sample attribute and each spot by its Id attribute. GetRawForCytokineOrderedForGroupTable
 * walks the sample names in the order it is given, such as the names from
 * GetSampleNamesInOrderOfImposedLayout, and regroups the spot values by replicate.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace AssayPlugIns.Plugins.Multiplex
{
    class MultiplexDataAccess
    {
        /// <summary>
        /// Returns one list per replicate, each holding one value per sample in sample order; with
        /// two replicates and samples giving [a,b] then [c,d], the result is [[a,c],[b,d]].
        /// </summary>
        public static List<List<double>> GetRawForCytokineOrderedForGroupTable(XDocument xDoc, string cytokine, string[] sampleOrderToPopulateGroupTable, int numSpotReplicates)
        {
            var rawForCytokine = new List<List<double>>();
            for (int i = 0; i < numSpotReplicates; i++)
                rawForCytokine.Add(new List<double>());

            foreach (string sampleName in sampleOrderToPopulateGroupTable)
            {
                var xElementArray = GetArray(xDoc, sampleName);
                var spotReps = GetSpotValuesForId(xElementArray, cytokine).ToArray();

                // Each sample must have exactly numSpotReplicates spots for the cytokine, or the
                // loop below would index past spotReps or leave spots unused.
                if (spotReps.Length != numSpotReplicates)
                    throw new ApplicationException(string.Format("The number of replicates for a spot is not consistent for cytokine: {0} with sample {1} ", cytokine, sampleName));

                for (int i = 0; i < numSpotReplicates; i++)
                {
                    rawForCytokine[i].Add(spotReps[i]);
                }
            }
            return rawForCytokine;
        }

        public static IEnumerable<string> GetSampleNamesInOrderOfImposedLayout()
        {
            // Yields sixteen names: Standard1 to Standard8, then Unknown1 to Unknown8.
            foreach (string name in new[] { "Standard", "Unknown" })
                for (int i = 1; i <= 8; i++)
                {
                    yield return string.Format("{0}{1}", name, i);
                }
        }

        public static XElement GetArray(XDocument xDoc, string sampleName)
        {
            string xpath = string.Format("/Slide/Array[@Sample='{0}']", sampleName);
            var result = xDoc.XPathSelectElement(xpath);
            if (result == null)
                throw new NullReferenceException();
            return result;
        }

        public static IEnumerable<double> GetSpotValuesForId(XElement xElementArray, string id)
        {
            string spotPath = string.Format("Spot[@Id='{0}']", id);
            var spots = xElementArray.XPathSelectElements(spotPath);
            if (spots == null)
                throw new NullReferenceException();

            // Parsing is deferred and uses the invariant culture, so '.' is the decimal separator
            // on any machine; a bad value throws only when the sequence is enumerated.
            return spots.Select(x => double.Parse(x.Value, CultureInfo.InvariantCulture));
        }
    }
}
