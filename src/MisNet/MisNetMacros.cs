/*
 * Replaces macros of the form <Import:ID> in a text with the values of an imported read
 * configuration's additional parameters, through a COM-visible class. ExpandImportMacros collects
 * the distinct IDs with GetImportMacroIds, maps each to a parameter index by short name, and
 * substitutes that parameter's data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using MHLDLib;

namespace MisNet
{
    [ComVisible(true)]
    [Guid("DFAFD232-483B-4A4A-82D8-13EA85D5DA4A")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class MisNetMacros
    {
        public MisNetMacros()
        {
        }

        public string ExpandImportMacros(object oMantaUsage, string input)
        {
            var rcm = oMantaUsage as MHLDLib.IReadConfigurationMantaUsage; //detect
            var output = input;

            if (rcm == null)
                throw new System.ArgumentException("IReadConfigurationMantaUsage not found");


            // Text from a configuration that was not imported, or that has no additional
            // parameters, comes back unchanged.
            if (rcm.IsImported)
            {
                if (rcm.NumAdditionalParams > 0)
                {
                    //has additional params
                    //Example of macro <Import:FD>
                    var idMatches  = GetImportMacroIds(input);

                    foreach (var idMatch in idMatches)
                    {

                        var matchIndex = GetAdditionalParamIndexByShortName(rcm, idMatch);
                        // An ID with no matching short name stays in the output as literal macro
                        // text.
                        if (matchIndex == -1)
                            continue; //not found

                        var fullMacroToReplace = string.Format("<Import:{0}>", idMatch);
                        var importValue = rcm.get_AdditionalParamData(matchIndex);
                    
                        // Replace swaps every occurrence, so "<Import:FD>-<Import:FD>" needs one
                        // pass for FD. The ID collection is case-sensitive, so "<Import:fd>" is a
                        // separate ID that maps to the same parameter.
                        output = output.Replace(fullMacroToReplace, importValue);
                    }
                    

                }
            }

            return output;

        }

        private int GetAdditionalParamIndexByShortName(MHLDLib.IReadConfigurationMantaUsage rcm, string input)
        {
            int numParams = rcm.NumAdditionalParams;
            // Parameter indices are 1-based here, and names are compared case-insensitively, so
            // "fd" matches the short name "FD".
            for (int zNum = 1; zNum <= numParams; ++zNum)
            {
                if (rcm.get_AdditionalParamShortName(zNum).ToLower() == input.ToLower())
                {
                    return zNum;
                }
            }
            return -1;
        }

        //Not exposed to COM
        [ComVisible(false)]
        public static IEnumerable<string> GetImportMacroIds(string input)
        {
            // IDs may contain letters only, so "<Import:F1>" is not treated as a macro. Duplicate
            // IDs are collapsed before returning.
            return Regex.Matches(input, @"<Import:(?<ids>\p{L}+)>").Cast<Match>().Select(m => m.Groups[1].ToString()).Distinct();
        }

    }
}
