/*
 * Derives package names and paths from the original protocol and results paths of an assay
 * package. It also looks up the signature file path of the protocol or results part when that part
 * supports signatures.
 */
using NormeRex.PlugIns.Packages;

namespace NormeRex.Desktop.Analysis.Package
{
    public static class PackageContentExtensions
    {
        public static string GetOriginalPackageName(this IAssayPackageContent content)
        {
            return System.IO.Path.GetFileName(content.GetOriginalPath());
        }

        public static string GetOriginalPackageNameNoExt(this IAssayPackageContent content)
        {
            return System.IO.Path.GetFileNameWithoutExtension(content.GetOriginalPath());
        }

        public static string GetCurrentPackageName(this IAssayPackageContent content)
        {
            return System.IO.Path.GetFileName(content.GetCurrentPackagePath());
        }

        /// <summary>
        /// Prefers the results path whenever it is non-empty, whatever way the package was opened.
        /// A null or empty results path falls back to the protocol path.
        /// </summary>
        public static string GetCurrentPackagePath(this IAssayPackageContent content)
        {
            return
                string.IsNullOrEmpty(content.OriginalResultsPath)
                    ? content.OriginalProtocolPath
                    : content.OriginalResultsPath;
        }

        /// <summary>
        /// Unlike GetCurrentPackagePath, the choice follows IsOpenedAsProtocol. A package opened as
        /// results returns its results path as it stands, even if it is empty.
        /// </summary>
        public static string GetOriginalPath(this IAssayPackageContent content)
        {
            return content.IsOpenedAsProtocol ? content.OriginalProtocolPath : content.OriginalResultsPath;
        }

        public static string GetProtocolSignaturesPath(this IAssayPackageContent content)
        {
            // Yields null when the protocol part is null or does not implement
            // IAssayPackageWithSignatures.
            return (content.Protocol as IAssayPackageWithSignatures)?.ElectronicSignaturesFilePath;
        }

        public static string GetResultsSignaturesPath(this IAssayPackageContent content)
        {
            return (content.Results as IAssayPackageWithSignatures)?.ElectronicSignaturesFilePath;
        }
    }
}
