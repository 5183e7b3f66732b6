using System;
using NormeRex.Data;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.Analysis.Helpers
{
    /// <summary>
    /// Helper to keep logic for applying macros to string values of repors' elements.
    /// </summary>
    public static class ReportElementMacrosHelper
    {
        /// <summary>
        /// Process-wide state set by SetContainersName. It is shared by every caller and kept until
        /// it is set again.
        /// </summary>
        private static AssayRunDetailsAssayUserDataContainer[] _containedNames;
        private static Boolean _usePlexContainers;

        private const string PlateNumMacros = "{PlateNum}";
        private const string ContainerNumMacros = "{ContainerNum}";
        private const string PlateNameMacros = "{PlateName}";
        private const string ContainerNameMacros = "{ContainerName}";
        private const string AnalyteNameMacros = "{AnalyteName}";
        private const string PlateIdMacros = "{PlateID}";

        /// <summary>
        /// Replaces defined above macros for particular container to their exact values.
        /// </summary>
        /// <param name="value">Source string value with macros.</param>
        /// <param name="zContainerNum">Index of target container.</param>
        /// <returns></returns>
        public static string ApplyMacros(string value, int zContainerNum)
        {
            var contName = GetContainerName(zContainerNum);
            // A null value returns null. Each name macro is replaced in turn with the same name,
            // so their order does not change the output.
            return value?.Replace(PlateNumMacros, (zContainerNum + 1).ToString())
                .Replace(ContainerNumMacros, (zContainerNum + 1).ToString())
                .Replace(PlateNameMacros, contName)
                .Replace(ContainerNameMacros, contName)
                .Replace(AnalyteNameMacros, contName)
                .Replace(PlateIdMacros, contName);
        }

        /// <summary>
        /// Replaces defined above macros for particular container to an empty string.
        /// </summary>
        /// <param name="value">Source string value with macros.</param>
        /// <returns></returns>
        public static string ApplyEmptyMacros(string value)
        {
            return value?.Replace(PlateNumMacros, string.Empty)
                .Replace(ContainerNumMacros, string.Empty)
                .Replace(PlateNameMacros, string.Empty)
                .Replace(ContainerNameMacros, string.Empty)
                .Replace(AnalyteNameMacros, string.Empty)
                .Replace(PlateIdMacros, string.Empty);
        }

        /// <summary>
        /// The names array is held by reference, not copied, so later changes to it show up in
        /// macro output.
        /// </summary>
        public static void SetContainersName(AssayRunDetailsAssayUserDataContainer[] contNames, Boolean usePlexContainers)
        {
            _containedNames = contNames;
            _usePlexContainers = usePlexContainers;
        }

        private static string GetContainerName(int zContainerNum)
        {
            // Falls back to a generated name plus the one-based number when there are no names or
            // the index is past the end. A negative index is not handled here and would fail on
            // the array lookup.
            return _containedNames == null || _containedNames.Length <= zContainerNum 
                ? $"{ContainerNamingHelper.GetContainerName(_usePlexContainers, false)} {zContainerNum + 1}" 
                : _containedNames[zContainerNum].Name;
        }

    }
}
