/*
 * Helpers for spectrum names: one appends the "nm" suffix to a base name, and the other accepts
 * only "Wavelength (nm)" or "Ratio", ignoring case.
 */
using System;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class SpectrumExtensions.
    /// </summary>
    internal static class SpectrumExtensions
    {
        private static string NameSuffix { get; } = "nm";
        public static string DefaultName { get; } = "Spectrum";

        /// <summary>
        /// For example, "450" becomes "450nm", and a null base gives just "nm".
        /// </summary>
        public static string FormatName(string nameBase) => 
            nameBase + NameSuffix;

        public static bool IsValidName(string text)
        {
            bool IsSame(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
            return IsSame(text, "Wavelength (nm)") || IsSame(text, "Ratio");
        }
    }
}
