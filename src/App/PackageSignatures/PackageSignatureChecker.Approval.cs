using System;
using System.IO;

namespace App.PackageSignatures
{
    internal partial class PackageSignatureChecker
    {
        /// <summary>
        /// Shows the sign dialog for the package's signatures. When the user signs, the package is saved with its
        /// new signatures and then locked (read-only) or unlocked as the signature report asks. Throws when the
        /// package cannot be saved (a read-only file, a failed save); the package is then not modified.
        /// </summary>
        private void CheckPackageRequiresApproval()
        {
            using (var package = PackageFactory.Create(packagePath))
            {
                var signaturesPath = GetSignaturesFilePath(package);
                var report = ElectronicSignatures.DisplaySignDialog(signaturesPath, isProtocolPackage, true, FileStorage.IsReadOnly(packagePath));
                if (report == null || !report.ShouldSaveDocument)
                    return;

                if (report.ShouldUnlockDocument)
                    FileStorage.TryMakeWriteable(packagePath);

                if (FileStorage.IsReadOnly(packagePath))
                    throw new InvalidOperationException(
                        $"Changes cannot be saved to {Path.GetFileName(packagePath)} because the file is read-only.");

                if (!package.TrySave())
                    throw new InvalidOperationException($"The {GetPackageTypeName()} package could not be saved.");

                if (report.ShouldLockDocument)
                    FileStorage.TryMakeReadOnly(packagePath);
            }
        }
    }
}
