namespace NormeRex.Desktop.Analysis.Package
{
    using System;
    using NormeRex.Desktop.Analysis.Models;
    using NormeRex.PlugIns.Packages;

    /// <summary>
    /// The check a results package passes before the package content takes it: it holds a calculated version.
    /// </summary>
    public static class ResultsPackageValidation
    {
        /// <summary>
        /// Throws when there is no results package (a package of another kind was loaded as results) or it holds no
        /// results version, calculated or not yet versioned (the first calculation's results start in "nuv").
        /// </summary>
        public static void Validate(this IAssayPackageResults results)
        {
            if (results == null)
            {
                throw new ArgumentNullException(nameof(results));
            }

            if ((results.NumberVersions == 0 || results.Latest == null) && !results.NUV.Exists)
            {
                throw new AnalysisInitializationException("The results package holds no results version.");
            }
        }
    }
}
