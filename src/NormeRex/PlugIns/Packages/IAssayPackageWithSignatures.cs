/*
 * Adds an electronic signatures file path to a disposable assay package.
 */
using System;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.Packages
{
    public interface IAssayPackageWithSignatures: IAssayPackage, IDisposable
    {
        string ElectronicSignaturesFilePath { get; }
    }
}
