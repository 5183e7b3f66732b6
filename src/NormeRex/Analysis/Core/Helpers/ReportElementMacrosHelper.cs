/*
 * Expands placeholder macros in report text, matching them without regard to case. Number macros
 * are filled with a one-based container number. Name macros are filled with a container name
 * looked up from static state. The separator macro is filled with the current culture's list
 * separator. SetContainersName stores that shared state, and it should run before ApplyMacros so
 * real names are used instead of generated ones. ApplyEmptyMacros blanks the number and name
 * macros.
 */
using System.Text.RegularExpressions;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Types.Extensions;

namespace NormeRex.Analysis.Core.Helpers
{
    public static class ReportElementMacrosHelper
    {
        private static AssayRunDetailsAssayUserDataContainer[] _containerNames;
        private static bool _usePlexContainers;

        private const string PLATENUM = @"{PlateNum}";
        private const string CONTAINERNUM = @"{ContainerNum}";
        private const string PLATENAME = @"{PlateName}";
        private const string CONTAINERNAME = @"{ContainerName}";
        private const string ANALYTENAME = @"{AnalyteName}";
        private const string PLATEID = @"{PlateID}";
        private const string SEPARATOR = @"{Separator}";


        /// <summary>
        /// zContainerNum is zero-based, so index 0 fills {PlateNum} and {ContainerNum} with "1".
        /// </summary>
        public static string ApplyMacros(this string value, int zContainerNum)
        {
            return ApplyMacros(value, (zContainerNum + 1).ToString(), GetContainerName(zContainerNum));
        }

        public static string ApplyEmptyMacros(string value)
        {
            return ApplyMacros(value, "", "");
        }

        private static string ApplyMacros(string valueNoMacros, string containerNum, string containerName)
        {
            if (string.IsNullOrEmpty(valueNoMacros))
            {
                return valueNoMacros;
            }

            // Joining the constants with "|" builds a regex alternation, so any one of the listed
            // macros matches.
            var result = ReplaceCaseInsensitive(valueNoMacros, PLATENUM + "|" + CONTAINERNUM, containerNum);
            // The name, analyte and ID macros all receive the same container name, trimmed; a null
            // name becomes empty text.
            result = ReplaceCaseInsensitive(result, PLATENAME + "|" + CONTAINERNAME + "|" + ANALYTENAME + "|" + PLATEID, (containerName == null) ? string.Empty : containerName.Trim());
            // The separator comes from the current culture, so the same template can give
            // different output on different locales.
            result = ReplaceCaseInsensitive(result, SEPARATOR, CsvFormatter.DetermineListSeparator(System.Globalization.CultureInfo.CurrentCulture));

            return result;
        }

        private static string ReplaceCaseInsensitive(this string value, string pattern, string replacement)
        {
            return Regex.Replace(value, pattern, replacement, RegexOptions.IgnoreCase);
        }

        public static void SetContainersName(AssayRunDetailsAssayUserDataContainer[] contNames, bool usePlexContainers)
        {
            _containerNames = contNames;
            _usePlexContainers = usePlexContainers;
        }

        private static string GetContainerName(int zContainerNum)
        {
            // With no names set, or an index past the array, a name is generated instead: for
            // example, index 3 with three stored names gives the prefix followed by " 4".
            if (_containerNames == null || _containerNames.Length <= zContainerNum)
            {
                var prefix = ContainerNamingHelper.GetContainerName(_usePlexContainers, false);
                return string.Format("{0} {1}", prefix, zContainerNum + 1);
            }

            return _containerNames[zContainerNum].Name;
        }
    }
}
