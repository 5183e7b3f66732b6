/*
 * Describes one transform configuration: header and summary text plus input and output matrix
 * lists held as strings.
 */
using System.Collections.Generic;

namespace NormeRex.Data.Report
{
	public class TransformConfigurationData
    {
        public TransformConfigurationData()
        {
        }
        
        public string Header { get; set; }

        public string Summary { get; set; }

        public IEnumerable<string> InputMatrices { get; set; }

        public IEnumerable<string> OutputMatrices { get; set; }

    }
}
