/*
 * Wraps an assay package in a disposable sandbox that reports whether saving succeeded.
 */
using System;

namespace NormeRex.PlugIns.Packages
{
    public interface ISandboxPackage : IDisposable
    {
        IAssayPackage Package { get; }

        bool TrySave();
    }
}
