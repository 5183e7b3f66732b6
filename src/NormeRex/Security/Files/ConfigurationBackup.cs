namespace NormeRex.Security.Files
{
    using System;
    using System.IO;
    using NormeRex.Desktop.Security;
    using PlugIns.IO;
    using PlugIns.Logging;

    /// <summary>
    /// Describes an instrument for backing up and importing configuration backups.
    /// </summary>
    public class ConfigurationBackup : IConfigurationBackup
    {
        /// <summary>
        /// Used whenever the registry holds no backup password, so backups made with and without a
        /// configured password use different keys.
        /// </summary>
        private const string DefaultPassword = "YOUR_DEFAULT_BACKUP_PASSWORD";
        private readonly ISandboxBuilder sandboxBuilder;
        private readonly IRegistrySettings registry;
        private readonly IFileSystem fileSystem;
        private readonly IFileCompression fileCompression;
        private readonly ILog log;
        private readonly IFolder targetFolder;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationBackup"/> class.
        /// </summary>
        /// <param name="sandboxBuilder">The sandbox builder.</param>
        /// <param name="registry">The registry object.</param>
        /// <param name="fileSystem">The file system provider.</param>
        /// <param name="fileCompression">The file compression provider.</param>
        /// <param name="log">The logging provider.</param>
        /// <exception cref="ArgumentNullException">
        /// sandboxBuilder
        /// or
        /// registry
        /// or
        /// fileSystem
        /// or
        /// fileCompression
        /// or
        /// log.
        /// </exception>
        public ConfigurationBackup(ISandboxBuilder sandboxBuilder, IRegistrySettings registry, IFileSystem fileSystem, IFileCompression fileCompression, ILog log)
        {
            this.sandboxBuilder = sandboxBuilder ?? throw new ArgumentNullException(nameof(sandboxBuilder));
            this.registry = registry ?? throw new ArgumentNullException(nameof(registry));
            this.fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
            this.fileCompression = fileCompression ?? throw new ArgumentNullException(nameof(fileCompression));
            this.log = log ?? throw new ArgumentNullException(nameof(log));

            // Resolved once, through the FileSystem property, so it must stay after the fileSystem
            // field is assigned; otherwise the property returns null here.
            targetFolder = FileSystem.KnownFolders.Documents;
        }

        private ISandboxBuilder SandboxBuilder
        {
            get { return sandboxBuilder; }
        }

        private IRegistrySettings Registry
        {
            get { return registry; }
        }

        private IFileSystem FileSystem
        {
            get { return fileSystem; }
        }

        private IFileCompression FileCompression
        {
            get { return fileCompression; }
        }

        private ILog Log
        {
            get { return log; }
        }

        /// <summary>
        /// Gets the target folder for the backup files.
        /// </summary>
        public IFolder TargetFolder
        {
            get { return targetFolder; }
        }

        /// <summary>
        /// Backups the current configuration from the source folder into
        /// <see cref="TargetFolder"/>. Returns <c>null</c> if the source
        /// folder doesn't exist.
        /// </summary>
        /// <param name="sourceFolder">The source folder.</param>
        /// <returns>The backup file.</returns>
        public IFile Create(IFolder sourceFolder)
        {
            Log.Trace("ConfigurationBackup.Create");

            try
            {
                return DoCreate(sourceFolder);
            }
            catch (Exception ex)
            {
                Log.Error("Failed to create backup.", ex);

                // The detailed cause only goes to the log. The exception thrown to the caller
                // carries no inner exception.
                throw new Exception(
                    "Failed to backup current security configuration. Contact support for more information.");
            }
        }

        private IFile DoCreate(IFolder sourceFolder)
        {
            // A null sourceFolder fails here. Create catches that failure and rethrows it as the
            // generic backup exception.
            if (!sourceFolder.Exists())
            {
                Log.Debug("Backup action is skipped because there are no configuration files.");

                return null;
            }

            // The file name resolves to a second, so two backups created within the same second
            // get the same target file.
            var path = GetTargetFile();

            Log.Debug($"ES configuration backup will be created and saved to {path}.");

            // The password is read from the registry at call time. A backup can only be imported
            // while the same password, or the same fallback, is still current.
            FileCompression.Compress(sourceFolder, path, GetCurrentPassword());

            Log.Debug("Backup is complete.");

            return path;
        }

        /// <summary>
        /// Decompresses the given file to the temp folder. May throw exceptions, which should be handled by caller.
        /// </summary>
        /// <param name="sourceFile">The configuration source file.</param>
        /// <returns>The sandbox that represents the temp folder with backup files.</returns>
        /// <exception cref="ArgumentNullException">sourceFile.</exception>
        /// <exception cref="ArgumentException">
        /// Unable to extract files from the given backup.
        /// or
        /// The file does not exist or is inaccessible.
        /// </exception>
        public ISandbox Import(IFile sourceFile)
        {
            Log.Debug($"ConfigurationBackup.Import({sourceFile?.Path})");

            // These checks sit outside the try block, so the caller gets these exceptions directly
            // and not the wrapped "Unable to extract" error.
            if (sourceFile == null)
            {
                throw new ArgumentNullException(nameof(sourceFile));
            }

            if (!sourceFile.Exists())
            {
                throw new ArgumentException("The file does not exist or is inaccessible.");
            }

            try
            {
                return DoImport(sourceFile);
            }
            catch (Exception ex)
            {
                Log.Error($"Unable to extract files from {sourceFile.Path}.", ex);

                // Every failure during extraction, including a wrong password, reaches the caller
                // as this ArgumentException.
                throw new ArgumentException("Unable to extract files from the given backup.", ex);
            }
        }

        private ISandbox DoImport(IFile sourceFile)
        {
            // The copy lives in a temporary sandbox that is disposed when this block ends. The
            // result sandbox is not disposed here, so the caller owns it and must dispose it.
            using (var sandbox = SandboxBuilder.Build("Configuration"))
            {
                // The file is decompressed from a copy, so the original file is never opened by
                // the decompressor.
                var copiedFile = sourceFile.CopyTo(sandbox);
                var result = SandboxBuilder.Build("ConfigurationFiles");

                FileCompression.Decompress(copiedFile, result, GetCurrentPassword());

                return result;
            }
        }

        private IFile GetTargetFile()
        {
            // The name follows "ES Backup yy-MM-dd_HH-mm-ss.bak" in local time, with a two-digit
            // year and a resolution of one second.
            var fileName = $"ES Backup {DateTime.Now:yy-MM-dd_HH-mm-ss}{".bak"}";

            return TargetFolder.GetFile(fileName);
        }

        private string GetCurrentPassword()
        {
            // An empty registry value is treated as unset and falls back to DefaultPassword.
            if (!string.IsNullOrEmpty(Registry.BackupPassword))
            {
                return Registry.BackupPassword;
            }

            return DefaultPassword;
        }
    }
}
