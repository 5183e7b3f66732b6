using Manta2Integration;
using MATRIXDATALib;
using System;
using System.Linq;
using System.Xml.Linq;

namespace MantaResultsExport
{
    /// <summary>
    /// Create Lorlemex import XML
    /// </summary>
    public static class LorlemexExport
    {
        /// <summary>
        /// Add element containing data for one matrix/plate specified
        /// </summary>
        /// <param name="mra">Access to Manta stored results</param>
        /// <param name="plate">Plate number</param>
        /// <param name="matrix">Matrix number</param>
        /// <returns>XML element for this matrix</returns>
        private static XElement AddEndpointDataForMatrix(Manta2ResultsAccess mra, int plate, int matrix)
        {
            // add a child for the matrix that gives us the data we need
            return new XElement("Matrix",
                // comment identifying the data
                new XComment(string.Format("Endpoint Data from plate {0}, matrix {1}", plate, matrix)),
                    mra.GetEndpointWellData(plate, matrix).Select(data => 
                        // each endpoint element has attributes for the reading and the calculated status
                        new XElement("Data", 
                            new XAttribute("Reading", data.Reading),
                            AddCalculatedStatus(data)
                        ))
            );

        }

        /// <summary>
        /// If the data is not OK then we create an attribute that identifies the status
        /// otherwise we return null.
        /// </summary>
        /// <param name="data">Data endpoint interface</param>
        /// <returns>Attribute to be added</returns>
        private static XAttribute AddCalculatedStatus(IEndpointWellData data)
        {
            // Enum.ToString gives the member name, so stripping the prefix leaves e.g.
            // "POLATION_XGTRANGE" or "NOTYET". A value with no named member would format as its
            // number instead.
            string calculatedStatus = data.CalculatedStatus.ToString().Replace("CALCULATEDSTATUS_", "");
            // OK wells get no status attribute; XElement ignores null content, so the Data element
            // then carries only Reading.
            if (calculatedStatus == "OK")
                return null;
            // Every other status, including NOTYET and NORESULT, is written out by name.
            return new XAttribute("CalculatedStatus", calculatedStatus);
        }


    }
}
