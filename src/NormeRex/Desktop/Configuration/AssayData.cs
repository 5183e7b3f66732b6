namespace NormeRex.Desktop.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Infrastructure;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Licensing;
    using NormeRex.PlugIns.Logging;

    /// <summary>
    ///   Provides provider independent implementation for assay data configuration parameters.
    /// </summary>
    public partial class AssayData : MarshalByRefObject, IAssayData
    {
        // ReSharper disable once InconsistentNaming
        private const string UsersDataRootFilePathKey = "UsersDataRootFilePath";

        private const string DataRootConfiguredKey = "configured";

        private readonly IAssayDataProvider provider;
        private readonly ILicenseFeatures licenseFeatures;
        private readonly ILog log;
        private readonly IPrimitiveStorage storage;
        private readonly INormeRexDesktopLocations madLocations;

        /// <summary>
        ///   Initializes a new instance of the <see cref = "AssayData" /> class.
        /// </summary>
        /// <param name = "provider">An operation provider.</param>
        /// <param name="licenseFeatures">The license features.</param>
        /// <param name="log">The logging object.</param>
        /// <param name="storage">The application storage.</param>
        /// <param name="madLocations">Locations object.</param>
        public AssayData(
            IAssayDataProvider provider,
            ILicenseFeatures licenseFeatures,
            ILog log,
            IPrimitiveStorage storage,
            INormeRexDesktopLocations madLocations)
        {
            this.provider = provider
                                        ?? throw new ArgumentNullException(nameof(provider));

            this.licenseFeatures = licenseFeatures
                                       ?? throw new ArgumentNullException(nameof(licenseFeatures));

            this.log = log ??
                       throw new ArgumentNullException(nameof(log));

            this.storage = storage ??
                           throw new ArgumentNullException(nameof(storage));

            this.madLocations = madLocations ??
                                throw new ArgumentNullException(nameof(madLocations));
        }

        private IAssayDataProvider DataProvider
        {
            get { return provider; }
        }

        private ILicenseFeatures LicenseFeatures
        {
            get { return licenseFeatures; }
        }

        private ILog Log
        {
            get { return log; }
        }

        private IPrimitiveStorage Storage
        {
            get { return storage; }
        }

        /// <summary>
        ///   Gets the desktop locations.
        /// </summary>
        public INormeRexDesktopLocations MADLocations
        {
            get { return madLocations; }
        }

        private IPrimitiveLocation GlobalSection
        {
            get { return Storage.User.MAD; }
        }

        private IPrimitiveLocation UserSection
        {
            get { return Storage.User.MAD.Explorer; }
        }

        /// <summary>
        ///   Gets or sets the data root file path.
        /// </summary>
        public string DataRootFilePath
        {
            get
            {
                // A missing provider path becomes an empty string, and trailing NUL characters are
                // removed, so callers never get null or padded text.
                return (DataProvider.DataRootFilePath ?? "").TrimEnd('\0');
            }

            set
            {
                DataProvider.DataRootFilePath = value;
            }
        }

        /// <summary>
        ///   Gets or sets the users data root file path.
        /// </summary>
        public string UsersDataRootFilePath
        {
            // Stored per user under the Explorer section; an empty string means no path has been
            // saved yet.
            get { return UserSection.GetString(UsersDataRootFilePathKey, ""); }
            set { UserSection.SetString(UsersDataRootFilePathKey, value); }
        }

        /// <summary>
        ///   Gets or sets a value that defines whether the assay data root has been configured.
        /// </summary>
        public bool IsDataRootConfigured
        {
            get
            {
                // Stored in the shared MAD section and defaults to false, so a fresh profile
                // counts as unconfigured.
                return GlobalSection.GetBool(DataRootConfiguredKey, false);
            }

            set
            {
                GlobalSection.SetBool(DataRootConfiguredKey, value);
            }
        }

        /// <summary>
        ///   Gets the protocols folder path.
        /// </summary>
        public string ProtocolsFolderPath
        {
            get { return GetFolderPathAt(AssayDataFolderName.Protocols); }
        }

        /// <summary>
        ///   Gets the measurements folder path.
        /// </summary>
        public string MeasurementsFolderPath
        {
            get { return GetFolderPathAt(AssayDataFolderName.Measurements); }
        }

        /// <summary>
        ///   Gets the results folder path.
        /// </summary>
        public string ResultsFolderPath
        {
            get { return GetFolderPathAt(AssayDataFolderName.Results); }
        }

        /// <summary>
        ///   Gets the layouts folder path.
        /// </summary>
        public string LayoutsFolderPath
        {
            get { return GetFolderPathAt(AssayDataFolderName.Layouts); }
        }

        /// <summary>
        ///   Gets the reports folder path.
        /// </summary>
        public string ReportsFolderPath
        {
            get { return GetFolderPathAt(AssayDataFolderName.Reports); }
        }

        /// <summary>
        ///   Gets the XSLT folder path.
        /// </summary>
        public string XsltFolderPath
        {
            get { return GetFolderPathAt(AssayDataFolderName.Xslt); }
        }

        /// <summary>
        ///   Gets the tweaks folder path.
        /// </summary>
        public string TweaksFolderPath
        {
            get { return GetFolderPathAt(AssayDataFolderName.Tweaks); }
        }

        /// <summary>
        ///   Gets the qualityControl folder path.
        /// </summary>
        public string QualityControlFolderPath
        {
            get { return GetFolderPathAt(AssayDataFolderName.QualityControl); }
        }

        /// <summary>
        ///   Gets the curves folder path.
        /// </summary>
        public string CurvesFolderPath
        {
            get { return GetFolderPathAt(AssayDataFolderName.Curves); }
        }

        /// <summary>
        ///   Gets the scripts folder path.
        /// </summary>
        public string ScriptsFolderPath
        {
            get { return GetFolderPathAt(AssayDataFolderName.Scripts); }
        }

        /// <summary>
        ///   Gets the scripts logs folder path.
        /// </summary>
        public string ScriptsLogsFolderPath
        {
            // Derived from the scripts folder, so it throws whenever the scripts folder is not
            // supported by the provider.
            get { return Path.Combine(ScriptsFolderPath, "Logs"); }
        }

        /// <summary>
        ///   Gets the settings folder path.
        /// </summary>
        public string SettingsFolderPath
        {
            // Unlike the other folders, this one is not in the provider's list, so
            // CreateDataFolders never creates it.
            get { return Path.Combine(DataRootFilePath, "Settings"); }
        }

        /// <summary>
        ///   Gets folder names.
        /// </summary>
        public IEnumerable<string> FolderNames
        {
            get { return DataProvider.FolderNames; }
        }

        /// <returns>Model page names.</returns>
        public IEnumerable<string> GetPageNames()
        {
            return DataProvider.PageNames;
        }

        /// <summary>
        ///   Gets a set of folders.
        /// </summary>
        public IEnumerable<string> GetFolders()
        {
            // Uses the raw provider path rather than DataRootFilePath, so trailing NUL characters
            // are not removed here.
            return DataProvider.FolderNames.Select(GetFolderPath);
        }

        /// <summary>
        ///   Gets a file filter.
        /// </summary>
        /// <param name = "folderPath">
        ///   Path to the folder that need to be searched for a predefined file pattern.
        /// </param>
        /// <returns>File filter.</returns>
        public string GetFileFilter(string folderPath)
        {
            // Only the argument is lowered; the comparison below ignores case anyway. A null
            // folderPath throws here.
            folderPath = folderPath.ToLowerInvariant();
            foreach (string key in GetFolders())
            {
                // The first matching prefix wins, so a folder whose name is a prefix of another
                // (for example "Curves" and "CurvesOld") can claim the wrong paths. Order follows
                // the provider's FolderNames.
                if (folderPath.StartsWith(key, StringComparison.OrdinalIgnoreCase))
                {
                    // The filter is keyed by the bare folder name, not the full path.
                    return DataProvider.GetFileFilter(Path.GetFileName(key));
                }
            }

            // Paths outside every known folder fall back to matching all files.
            return "*.*";
        }

        private string GetFolderPathAt(AssayDataFolderName folderName)
        {
            // The enum value is used as an index into the provider's FolderNames, so enum order
            // must match the provider's list order.
            int index = (int)folderName;

            // A provider that lists fewer folders than the enum has makes the later folders
            // unsupported. For example, with 5 names, Curves at index 8 throws here.
            if (index >= DataProvider.FolderNames.Count())
            {
                throw new NotSupportedException(
                    String.Format("The {0} folder is not supported by the Admin Data plugin.", folderName));
            }

            string key = DataProvider.FolderNames.ElementAt(index);

            return Path.Combine(DataRootFilePath, key);
        }

        /// <summary>
        /// Create the necessary folders in the target data folder.
        /// </summary>
        /// <param name="rootPath">assay data root path</param>
        public void InitDataRoot(string rootPath)
        {
            // Determine whether or not the assay data root folder is accessible
            // When failed it will throw an exception
            CheckPath(rootPath);

            // The order matters: precanned files are copied into subfolders that CreateDataFolders
            // has just made.
            try
            {
                // Check for all necessary folders
                // Create any missing folders
                CreateDataFolders(rootPath);

                // Check for all precanned files 
                UpdateDataFiles(rootPath);

                Log.Info("DataRoot folder configuration has completed successfully.", ExceptionHolder.LastException);
            }
            catch (ApplicationUserMessageException)
            {
                // These already carry a user-facing message, so they pass through without being
                // wrapped again.
                throw;
            }
            catch (DataConfigurationWarningException ex)
            {
                Log.Warn("DataRoot folder configuration has completed with errors.", ex);
                // Warnings are logged and rethrown unchanged, so callers can tell a partial
                // success from a failure.
                throw;
            }
            catch (Exception ex)
            {
                const string format = "It was not possible to create assay data folders and files at {0}. " +
                                      "Please ensure that the necessary write permissions are granted on this folder for the current user account and try again.";
                string message = String.Format(format, rootPath);

                Log.Error(message, ex);
                // Any other failure is wrapped with a message about write permissions, for display
                // to the user.
                throw new ApplicationUserMessageException(message, ex);
            }
        }
        /// <summary>
        /// Create any missing folders in the target data folder.
        /// </summary>
        /// <param name="rootPath">assay data root path</param>
        private void CreateDataFolders(string rootPath)
        {
            // Check for all necessary folders
            DirectoryInfo di = Directory.CreateDirectory(rootPath);

            // Missing folders are created; CreateDirectory does nothing for folders that already
            // exist.
            foreach (string folder in FolderNames)
            {
                // Create any missing folders
                DirectoryInfo diChid = Directory.CreateDirectory(Path.Combine(rootPath, folder));
            }
        }

        /// <summary>
        /// Checks to see if the path exists and can be accessed.
        /// Throws an ApplicationUserMessageException if not accessible.
        /// </summary>
        /// <param name="rootPath">Path to check</param>
        private void CheckPath(string rootPath)
        {
            // Runs before anything else, so a missing root is reported instead of being created.
            if (DirExists(rootPath))
            {
                return;
            }

            string message = "Admin data initialization failed. The requested path " +
                             @"""" + rootPath + @""" could not be resolved.";
            Log.Error(message, ExceptionHolder.LastException);

            message = "The Assay Data Folder Root path cannot be accessed at " + rootPath + ". Please contact support for more information.";
            throw new ApplicationUserMessageException(message, ExceptionHolder.LastException);
        }

        /// <summary>
        /// Check for all precanned files. Copy any missing files in the target data folder.
        /// </summary>
        /// <param name="rootPath">assay data root path</param>
        private void UpdateDataFiles(string rootPath)
        {
            // A missing precanned folder is a normal case and leaves nothing to copy.
            string precannedFileFolder = MADLocations.PrecannedDataFolder;

            if (!Directory.Exists(precannedFileFolder))
            {
                // It is not necessary that a precanned folder exists.
                return;
            }

            // Features.xml lists the file groups, each gated by license features.
            var group = ModelSerializer.DeserializeFile<Files>(Path.Combine(precannedFileFolder, "Features.xml"));

            // Assume that there may be a missing configured defined data files configuration that results in a null.
            if (group == null)
            {
                // Reported as a warning rather than an error, so the folders made earlier are
                // kept.
                throw new DataConfigurationWarningException("Precanned data configuration file is missing. Precanned files will not be copied.");
            }

            // select the files of all groups whose features are enabled
            IEnumerable<FilesGroupFile> files = from g in @group.Group
                                                where FeatureEnabled(g.Features)
                                                from f in g.File
                                                select f;

            // capture the files that could not be copied to the target data folder
            var list = new List<string>();
            // Every file is attempted before reporting, so one failure does not stop the rest.
            foreach (FilesGroupFile file in files)
            {
                if (!CopyFileIfMissing(rootPath, precannedFileFolder, file))
                {
                    list.Add(file.Source);
                }
            }

            if (list.Any())
            {
                // The warning lists every source that was not copied, one per line.
                throw new DataConfigurationWarningException("The following files were not copied to a data root folder:\r\n- " + String.Join("\r\n- ", list));
            }
        }

        /// <summary>
        /// Try copying the file to the target folder
        /// </summary>
        /// <param name="rootFolder">The relative data root folder where the file will be copied to.</param>
        /// <param name="precannedFileFolder">The folder containing the precanned files the customer will use.</param>
        /// <param name="customFile">file that was customized</param>
        /// <returns>whether or not the file copy operation succeeded</returns>
        private bool CopyFileIfMissing(string rootFolder, string precannedFileFolder, FilesGroupFile customFile)
        {
            // Plain concatenation, not Path.Combine, so Source must begin with a separator. For
            // example, folder "C:\P" with "/a.xml" gives "C:\P\a.xml".
            var sourceFilePath = precannedFileFolder + customFile.Source.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            // Destination falls back to Source and is also appended to the root by concatenation,
            // so the same leading-separator rule applies.
            var destinationFilePath = rootFolder + (String.IsNullOrEmpty(customFile.Destination) 
                                                                   ? customFile.Source
                                                                   : customFile.Destination)
                                                                              .Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            try
            {
                // Make sure the target folder exists.
                var folder = Path.GetDirectoryName(destinationFilePath);
                // Creates nested folders that the fixed folder list does not cover.
                if (!string.IsNullOrEmpty(folder))
                {
                    if (!Directory.Exists(folder))
                    {
                        var dir = Directory.CreateDirectory(folder);
                    }
                }

                // Make sure that the source file exists.
                if (!File.Exists(sourceFilePath))
                {
                    Log.Warn("The precanned file '" + customFile.Source + "' does not exist. The copy operation will be skipped.", ExceptionHolder.LastException);

                    // continue with the next file for now.
                    return false;
                }

                // Only copy if the destination file does not exist.
                if (!File.Exists(destinationFilePath))
                {
                    // Never overwrite an existing file. It may be that the user is updating the data folder of the destination.
                    File.Copy(sourceFilePath, destinationFilePath, false);
                }
                else
                {
                    // An existing destination counts as success, so a rerun never reports files
                    // that are already there.
                    Log.Debug("Precanned file " + Path.GetFileName(sourceFilePath) + " already exists in destination folder and will not be overwritten.", ExceptionHolder.LastException);
                }

                // Successfully copied file or there was no need to.
                return true;
            }
            catch (IOException ex)
            {
                // Every failure returns false, so it ends up in the caller's warning list rather
                // than ending the run.
                Log.Warn("Error occurred while copying a precanned file " + customFile.Source + " to " + destinationFilePath + ".", ex);
            }
            catch (Exception ex)
            {
                Log.Error(String.Format("Failed to copy assay file:{0} to a new folder.", customFile), ex);
            }

            return false;
        }

        /// <summary>
        /// Determine if the BuildEnvironment value is true for the current context.
        ///
        /// BuildEnvironment defines whether or not the configured file should be included or ignored based on the running context.
        /// Example single filter not:
        /// !rendering
        /// 
        /// Examples compound filter not:
        /// !rendering, !blah
        /// 
        /// Examples multiple filters:
        /// limsmasterproxy, made250
        /// 
        /// Examples compound multiple:
        /// limsmasterproxy, made250, !rendering, !blah
        /// </summary>
        /// <param name="buildEnvironment">literal ',' -  separated string representing a sequence of BuildEnvironment values</param>
        /// <returns>whether or not the configured file should be included or ignored.</returns>
        private bool FeatureEnabled(string buildEnvironment)
        {
            // A group with no feature filter is always included.
            if (string.IsNullOrEmpty(buildEnvironment))
            {
                return true;
            }

            var values = buildEnvironment.Split(',');
            try
            {
                // Every term must pass, so "a, !b" means feature a is licensed and feature b is
                // not. Terms are not trimmed, so a space after a comma becomes part of the feature
                // name.
                return values.All(EnvArgEnabled);
            }
            catch (Exception)
            {
                // Any error from the license lookup is turned into a warning, which ends the whole
                // precanned copy.
                throw new DataConfigurationWarningException("made210. Feature recognition failed.");
            }
        }

        /// <summary>
        /// Is the value enabled?
        /// </summary>
        /// <param name="value">single build enviornment value.</param>
        /// <returns>Enabled status.</returns>
        private bool EnvArgEnabled(string value)
        {
            // A leading "!" inverts the test for the rest of the name.
            return value.StartsWith("!")
                       ? !LicenseFeatures.HasFeature(value.Substring(1))
                       : LicenseFeatures.HasFeature(value);
        }

        #region Helpers

        private string GetFolderPath(string folderName)
        {
            var rootFolder = DataProvider.DataRootFilePath;
            return Path.Combine(rootFolder, folderName);
        }

        #endregion
    }
}
