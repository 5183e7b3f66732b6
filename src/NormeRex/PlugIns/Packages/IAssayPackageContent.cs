using System;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.Packages
{
    /// <summary>
    /// Observers are notified with the protocol. Protocol and Results depend on whether the package
    /// was opened as a protocol or as results.
    /// </summary>
    public interface IAssayPackageContent: IDisposable, IObservable<IAssayPackageProtocol>
    {
        bool IsOpenedAsProtocol { get; }

        IAssayPackageProtocol Protocol { get; }

        /// <summary>
        /// Gets original path to assay.xml of package, or empty string if there is no results
        /// </summary>
        string OriginalProtocolPath { get; }

        /// <summary>
        /// OriginalResultsPath is empty when the package has no results, so check it before using
        /// this.
        /// </summary>
        IAssayPackageResults Results { get; }

        /// <summary>
        /// Gets original path to results folder, or empty string if there is no results
        /// </summary>
        string OriginalResultsPath { get; }
    }
}
