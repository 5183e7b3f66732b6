/*
 * Exposes an assay's current and latest results versions, signals when they change, and returns
 * the package name.
 */
using System;

namespace NormeRex.PlugIns.Packages
{
    public interface IAssayContent
    {
        IAssayPackageResultsVersion CurrentResultsVersion { get; }

        IAssayPackageResultsVersion LatestResultsVersion { get; }

        event Action ResultsVersionChanged;

        string GetOriginalPackageName();
    }
}
