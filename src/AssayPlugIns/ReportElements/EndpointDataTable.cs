/*
 * Builds Col and Rep XML elements for report data tables from ResultEndpointGroup objects. One
 * column form lists each replicate's reported result as a Rep element. Another carries the group's
 * single reported result directly, with optional colour attributes. A third holds the percentage
 * CV of the unflagged replicate values. The last form flattens the values of several groups into
 * one column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AssayRun;
using AssayPlugIns.Utility.LinqExtensions;

namespace AssayPlugIns.ReportElements
{
    /// <summary>
    /// Helpers to create indivudal elements used in an @Data element table
    /// </summary>
    static public class EndpointDataTable
    {
        /// <summary>
        /// Create column which reports either the reps or group value
        /// </summary>
        public static XElement CreateResultEndpointGroupColWithAnyReps(AssayRun.ResultEndpointGroup result)
        {
            if (result.HasReplicates)
                return CreateResultEndpointGroupColReps(result);
            else
                return CreateResultEndpointGroupColReportedResult(result);
        }

        public static XElement CreateResultEndpointGroupColReps(AssayRun.ResultEndpointGroup result)
        {
            return new XElement("Col",
                    result.Replicates.Select(rep => CreateRepElement(rep))
            );
        }
        
        /// <summary>
        /// Do not create a rep for single values since this is redundent.
        /// </summary>
        public static XElement CreateResultEndpointGroupColReportedResult(AssayRun.ResultEndpointGroup result)
        {
            // XElement ignores null content, so a null or empty BackColour or Colour omits that
            // attribute; Colour is written out under the name ForeColour.
            return new XElement("Col",
                        result.Endpoint.ReportedResult,
                        string.IsNullOrEmpty(result.Endpoint.BackColour) ? null : new XAttribute("BackColour", result.Endpoint.BackColour),
                        string.IsNullOrEmpty(result.Endpoint.Colour) ? null : new XAttribute("ForeColour", result.Endpoint.Colour)
            );
        }

        public static XElement CreateResultEndpointGroupColPCV(AssayRun.ResultEndpointGroup result,
                                          AssayRun.NumberFormattingOptions numberFormattingOptions)
        {
            var valuesNotFlagged =  result.ReplicatesNotFlaggedValues;

            string pCVTextValue;
            // With zero or one unflagged value, no CV is computed and the cell shows a dash; two
            // or more values go to SamplePercentageCV and are formatted with the given options.
            if (valuesNotFlagged.Count() <= 1)
                pCVTextValue = "-";
            else
            {
                var pCVValue = valuesNotFlagged.SamplePercentageCV(); 
                pCVTextValue = NumberFormattingHelpers.Format(pCVValue,numberFormattingOptions);
            }

            return new XElement("Col", pCVTextValue );
        }
        
        public static XElement CreateResultEndpointGroupColReps(IEnumerable<AssayRun.ResultEndpointGroup> results)
        {
            return new XElement("Col",CreateRepListFromMultipleGroups(results)
            );
        }

        private static IEnumerable<XElement> CreateRepListFromMultipleGroups(IEnumerable<AssayRun.ResultEndpointGroup> results)
        {
            foreach (AssayRun.ResultEndpointGroup result in results)
            {
                if (result.HasReplicates)
                {
                    foreach (AssayRun.ResultEndpoint rep in result.Replicates)
                    {
                        yield return CreateRepElement(rep);
                    }
                }
                else
                {
                    // A group without replicates adds one Rep with its reported result and no
                    // colour attribute, so every group yields at least one Rep.
                    yield return new XElement("Rep", result.Endpoint.ReportedResult);
                }
            }
        }


        private static XElement CreateRepElement(AssayRun.ResultEndpoint rep)
        {
            // Here only a null Colour omits ForeColour; an empty string still produces the
            // attribute, unlike in the single-result column.
            return new XElement("Rep",
            rep.ReportedResult,
            rep.Colour != null ? new XAttribute("ForeColour", rep.Colour) : null);
        }
    }
}
