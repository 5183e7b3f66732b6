/*
 * Opens an assay package file and unpacks it into a protocol. It resolves the package manager,
 * protected file operations, sandbox and log from the container. It then makes a relative path
 * absolute and checks that the file exists. The package is copied into the sandbox's temp area and
 * that copy is unpacked. On success the protocol is returned with errorMessage null. Every failure
 * returns null with errorMessage set.
 */
using System;
using System.IO;
using System.Reflection;

using NormeRex.PlugIns;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Packages;
using System.Linq;

namespace NormeRex.Desktop.QuickProtocolEditor.Helpers
{
    /// <summary>
    /// PFA helper.
    /// </summary>
    public static class ProtocolPackageHelper
    {
        /// <summary>
        /// Loads PFA package file.
        /// </summary>
        /// <param name="container"><see cref="IDependencyContainer"/></param>
        /// <param name="packageFilePath">Path to a package file.</param>
        /// <param name="errorMessage">An error message.</param>
        /// <returns>Returns <see cref="IAssayPackageProtocol"/>.</returns>
        public static IAssayPackageProtocol LoadPackage(IDependencyContainer container, string packageFilePath, out string errorMessage)
        {
            var packageManger = container.Resolve<IAssayPackageManager>();
            var protectedFileOperations = container.Resolve<IProtectedFileOperations>();
            ISandbox sandbox = container.Resolve<ISandbox>();
            ILog log = container.Resolve<ILog>();
            errorMessage = null;

            if (!Path.IsPathRooted(packageFilePath))
            {
                // Relative paths are resolved against the entry assembly's folder, not the working
                // directory. For example, "Pkg\a.pfa" with the program in "C:\App" becomes
                // "C:\App\Pkg\a.pfa". With no entry location the empty fallback leaves the path
                // relative.
                packageFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location) ?? "", packageFilePath);
            }

            log.Debug($"UnPacking all files from: \"{packageFilePath}\".");

            if (protectedFileOperations.Execute(System.IO.File.Exists, packageFilePath))
            {
                try
                {
                    // Unpacking works on a temporary copy, so the unpacker never reads the
                    // original file directly.
                    string tempPfaCopyPath = protectedFileOperations.CopyToTemp(packageFilePath, sandbox);
                    // The "as" cast turns a package that is not a protocol into null instead of an
                    // exception.
                    IAssayPackageProtocol protocol = packageManger.UnPack(tempPfaCopyPath) as IAssayPackageProtocol;
                    if (protocol == null)
                    {
                        errorMessage = "Assay package file is invalid or damaged and could not be read.";
                    }

                    // Also logged when the cast failed. In that case null is returned with
                    // errorMessage already set.
                    log.Debug("Protocol package successfully unpacked.");
                    return protocol;
                }
                catch(NotImplementedException e)
                {
                    // NotImplementedException from the unpacker is reported as an unsupported
                    // package type. Other exceptions get a generic message pointing to the log.
                    log.Error("Failed to unpack the assay package.", e);
                    errorMessage = "The package type is not supported at the moment.";
                }
                catch (Exception e)
                {
                    log.Error("Failed to unpack the assay package.", e);
                    errorMessage = "Unable to load the package file. Please see details in a log file.";
                }
            }
            else
            {
                errorMessage = $"Assay package file does not exist at \"{packageFilePath}\"";
            }
            
            // Reached only after a failure, and each failure path has set errorMessage.
            return null;
        }
    }
}
