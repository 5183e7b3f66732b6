/*
 * Resolves the desktop application's data locations and seeds a new data root folder with
 * precanned files. Folder names, page names, the data root path and per-folder file filters come
 * from an admin data provider plugin, which is loaded by reflection from the assembly and class
 * named in the installation folder's configuration. Assay folder paths are built by using an enum
 * value as an index into the provider's folder name list and joining that name to the data root.
 * Initialization validates the root, creates every provider folder, then copies the
 * license-filtered precanned files listed in Features.xml, reporting partial failures as one
 * warning exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.Data.Persistence;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Interfaces.Desktop;
using System.Reflection;
using Microsoft.Win32;
using log4net;

namespace NormeRex.Common.Desktop.Configuration
{
    public partial class AdminData
    {
        public const string SettingsFolderName = "Settings";
        public const string ScriptLogsFileExtension = ".script.log";
        public const string ProtocolWizardSettingsFileName = "pws.config.xml";
        public const string BestFitSearchSettingsFileName = "bfs.config.xml";
        public const string ScriptEditorSettingsFileName = "ScriptEditor.config.xml";

        /// <summary>
        /// The delegate does no caching: each invocation reloads the configuration and creates a
        /// new provider instance.
        /// </summary>
        private static readonly Func<IAdminDataProvider> preconfiguredPlugin = LoadPreconfiguredPlugin;

        private readonly IAdminDataProvider dataProvider;

        /// <summary>
        /// Every instance member reads through this provider, so it must not be null.
        /// </summary>
        public AdminData(IAdminDataProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }

            dataProvider = provider;
        }

        public static Func<IAdminDataProvider> PreconfiguredPlugin { get { return preconfiguredPlugin; } }
        /// <summary>
        /// A fixed value; NormeRexConfiguration.SplashScreenDuration is not read here.
        /// </summary>
        public static int SplashScreenDuration { get { return 2000; } }

        /// <summary>
        /// Throws if the configuration cannot be loaded from the installation folder, before any
        /// assembly loading is tried.
        /// </summary>
        private static IAdminDataProvider LoadPreconfiguredPlugin()
        {
            var configuration = NormeRexConfigurationManager.LoadConfiguration(NormeRexDesktopVariables.InstallationFolder);
            if (configuration == null)
                throw new ArgumentException("Unable to load the AdminData configuration provider plugin.", "configuration");

            return CreatePlugin(configuration);
        }

        /// <summary>
        /// Any failure is logged and rethrown as a user message exception, including a missing
        /// type: GetType returns null and Activator.CreateInstance then throws. A type that loads
        /// but does not implement IAdminDataProvider ends up the same way.
        /// </summary>
        private static IAdminDataProvider CreatePlugin(NormeRexConfiguration configuration)
        {
            var assemblyPath = configuration.AdminDataProviderAssembly;
            var className = configuration.AdminDataProviderClass;
            try
            {
                var plugin = Activator.CreateInstance(Assembly.LoadFile(assemblyPath).GetType(className)) as IAdminDataProvider;
                if (plugin == null)
                    throw new InvalidOperationException("Unable to cast the plugin instance " + className + " to the given type IAdminDataProvider.");

                return plugin;
            }
            catch (Exception ex)
            {
                Logger.Write.Error("AdminDataProvider plugin (assembly path: " + assemblyPath + ", class: " + className + ") was not created.", ex);
                throw new ApplicationUserMessageException("Admin data provider " + assemblyPath + "." + className + " was not created.", ex);
            }
        }

        private IAdminDataProvider DataProvider { get { return dataProvider; } }

        /// <summary>
        /// Gets or sets the path of the DataRoot folder.
        /// </summary>
        public string DataRootFilePath
        {
            get
            {
                // The provider may return null, so that case is turned into an empty string before
                // trimming.
                var path = DataProvider.DataRootFilePath;
                if (path == null)
                    path = string.Empty;

                // Only trailing NUL characters are removed; for example "D:\Data\0\0" becomes
                // "D:\Data".
                return path.TrimEnd(new[] { '\0' });
            }
            set
            {
                DataProvider.DataRootFilePath = value;
            }
        }

        /// <summary>
        /// Gets or sets the path of the UsersDataRoot folder.
        /// </summary>
        public string UsersDataRootFilePath
        {
            get
            {
                const string keyName = @"HKEY_CURRENT_USER\Software\NormeRex\NormeRex Desktop\Explorer";
                const string valueName = @"UsersDataRootFilePath";

                // The read falls back to an empty string when the value is absent, and the result
                // is then trimmed of trailing NUL characters like DataRootFilePath.
                var path = (string)RegistryHelper.GetRegistryValueEx(keyName, valueName, string.Empty);
                return path.TrimEnd(new[] { '\0' });
            }
            set
            {
                const string keyName = @"HKEY_CURRENT_USER\Software\NormeRex\NormeRex Desktop\Explorer";
                const string valueName = "UsersDataRootFilePath";

                RegistryHelper.SetRegistryValueEx(keyName, valueName, value, RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Gets a path of the ExportMethods folder.
        /// </summary>
        public string ExportMethodsFolderPath
        {
            get
            {
                // Unlike the assay folders, this path and the precanned path hang off the
                // installation folder rather than the data root.
                return Path.Combine(NormeRexDesktopVariables.InstallationFolder, "ExportMethods");
            }
        }

        public string PrecannedDataFolder
        {
            get
            {
                return Path.Combine(NormeRexDesktopVariables.InstallationFolder, "Precanned");
            }
        }

        /// <summary>
        /// Gets a path of the Protocols folder.
        /// </summary>
        public string ProtocolsFolderPath
        {
            get
            {
                // Each assay folder getter throws NotSupportedException when the provider lists
                // too few folder names for that enum value.
                return BuildDataFolderPathByEnum(AssayDataFolderName.Protocols);
            }
        }

        /// <summary>
        /// Gets a path of the Measurements folder.
        /// </summary>
        public string MeasurementsFolderPath
        {
            get
            {
                return BuildDataFolderPathByEnum(AssayDataFolderName.Measurements);
            }
        }

        /// <summary>
        /// Gets a path of the Results folder.
        /// </summary>
        public string ResultsFolderPath
        {
            get
            {
                return BuildDataFolderPathByEnum(AssayDataFolderName.Results);
            }
        }

        /// <summary>
        /// Gets a path of the Layouts folder.
        /// </summary>
        public string LayoutsFolderPath
        {
            get
            {
                return BuildDataFolderPathByEnum(AssayDataFolderName.Layouts);
            }
        }

        /// <summary>
        /// Gets a path of the Reports folder.
        /// </summary>
        public string ReportsFolderPath
        {
            get
            {
                return BuildDataFolderPathByEnum(AssayDataFolderName.Reports);
            }
        }

        /// <summary>
        /// Gets a path of the Xslt folder.
        /// </summary>
        public string XsltFolderPath
        {
            get
            {
                return BuildDataFolderPathByEnum(AssayDataFolderName.Xslt);
            }
        }

        /// <summary>
        /// Gets a path of the Tweaks folder.
        /// </summary>
        public string TweaksFolderPath
        {
            get
            {
                return BuildDataFolderPathByEnum(AssayDataFolderName.Tweaks);
            }
        }

        /// <summary>
        /// Gets a path of the Quality Control folder.
        /// </summary>
        public string QualityControlFolderPath
        {
            get
            {
                return BuildDataFolderPathByEnum(AssayDataFolderName.QualityControl);
            }
        }

        /// <summary>
        /// Gets a path of the Curves folder.
        /// </summary>
        public string CurvesFolderPath
        {
            get
            {
                return BuildDataFolderPathByEnum(AssayDataFolderName.Curves);
            }
        }

        /// <summary>
        /// Gets a path of the Scripts folder.
        /// </summary>
        public string ScriptsFolderPath
        {
            get
            {
                return BuildDataFolderPathByEnum(AssayDataFolderName.Scripts);
            }
        }

        /// <summary>
        /// Gets the path of the folder with scripting logs
        /// </summary>
        public string ScriptsLogsFolderPath
        {
            get
            {
                // Throws the same way as ScriptsFolderPath when the provider has no name at the
                // Scripts index.
                return Path.Combine(ScriptsFolderPath, "Logs");
            }
        }

        /// <summary>
        /// Get a path of the folder with settings
        /// </summary>
        public string SettingsFolderPath
        {
            get
            {
                // With an empty data root, Path.Combine returns just "Settings", which is a
                // relative path.
                return Path.Combine(DataRootFilePath, SettingsFolderName);
            }
        }

        /// <summary>
        /// Get the names of folders
        /// </summary>
        public IEnumerable<string> FolderNames { get { return DataProvider.FolderNames; } }

        /// <summary>
        /// Get the names of pages
        /// </summary>
        public IEnumerable<string> GetPageNames()
        {
            return DataProvider.PageNames;
        }

        /// <summary>
        /// Helper method to get user visible folder paths in user's data root where assay data files are stored.
        /// This method will return a list of folders that are configured for the user's licenses.
        /// </summary>
        /// <returns>List of folders</returns>
        public IEnumerable<string> GetFolders()
        {
            // Joins each name to the provider's raw data root, not the NUL-trimmed
            // DataRootFilePath.
            return DataProvider.FolderNames.Select(name => Path.Combine(DataProvider.DataRootFilePath, name));
        }

        /// <summary>
        /// The first folder whose full path prefixes the given path wins, and its last path segment
        /// is passed to the provider. For example, with folder "D:\Data\Protocols", the path
        /// "d:\data\protocols\a.xml" gets the Protocols filter. With no match the result is "*.*".
        /// </summary>
        public string GetFileFilter(string path)
        {
            path = path.ToLowerInvariant();

            foreach (string folder in GetFolders())
            {
                if (path.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
                {
                    return DataProvider.GetFolderShowFiles(Path.GetFileName(folder));
                }
            }

            return "*.*";
        }

        /// <summary>
        /// The enum's integer value is used as a position in the provider's folder name list; a
        /// value of 3 maps to the fourth name. If the list has 3 or fewer names, that value throws
        /// instead.
        /// </summary>
        private string BuildDataFolderPathByEnum(AssayDataFolderName folderName)
        {
            var index = (int)folderName;
            if (index >= DataProvider.FolderNames.Count())
                throw new NotSupportedException(string.Format("The {0} folder is not supported by the Admin Data plugin.", folderName));

            var name = DataProvider.FolderNames.ElementAt(index);
            return Path.Combine(DataRootFilePath, name);
        }

        public string GetImportMethodsFolder()
        {
            // Import methods sit next to the assembly containing AdminData, not under the
            // installation folder.
            var currentAssemblyPath = Path.GetDirectoryName(typeof(AdminData).Assembly.Location);
            return Path.Combine(currentAssemblyPath, "ImportMethods");
        }

        /// <summary>
        /// Order matters: the path is validated before anything is created, and all provider
        /// folders exist before precanned files are copied into them. A warning exception is logged
        /// and rethrown unchanged so callers can tell partial success from failure. Everything
        /// else, including user message exceptions raised during the copy, is wrapped in a new
        /// ApplicationUserMessageException.
        /// </summary>
        public void InitializeDataRootFolder(string rootPath, Predicate<string> featurePredicate)
        {
            ValidateDataRootPath(rootPath);

            try
            {
                if (!Directory.Exists(rootPath))
                    Directory.CreateDirectory(rootPath);

                foreach (string folderName in FolderNames)
                {
                    string folderPath = Path.Combine(rootPath, folderName);
                    if (!Directory.Exists(folderPath))
                        Directory.CreateDirectory(folderPath);
                }

                MoveFilesToDataRoot(rootPath, featurePredicate);

                Logger.Write.Warn("DataRoot folder configuration has completed successfully.");
            }
            catch (DataConfigurationWarningException ex)
            {
                Logger.Write.Warn("DataRoot folder configuration has completed with errors.", ex);
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write.Error("Failed to move assay files to a new folder.", ex);
                throw new ApplicationUserMessageException("Failed to move assay files to a new folder.", ex);
            }
        }

        public IAssayDataFolder GetInitializer(Predicate<string> featurePredicate)
        {
            return new AssayDataFolderInitializer(this, featurePredicate);
        }

        /// <summary>
        /// The root must be absolute and already normalized. "C:\Data\..\X" fails because
        /// GetFullPath yields "C:\X".
        /// </summary>
        private void MoveFilesToDataRoot(string rootPath, Predicate<string> featurePredicate)
        {
            if (!Path.IsPathRooted(rootPath) || rootPath != Path.GetFullPath(rootPath))
            {
                Logger.Write.Error("Admin data initialization failed. The requested path could not be resolved.");
                throw new ApplicationUserMessageException("Admin data initialization failed. The requested path could not be resolved.", new InvalidOperationException());
            }

            try
            {
                var sourceFolder = PrecannedDataFolder;
                // Without a precanned folder nothing is copied and no warning is raised.
                if (!Directory.Exists(sourceFolder))
                    return;

                var precannedFiles = NormeRexObjectSerializer.DeserializeFile<Files>(Path.Combine(sourceFolder, "Features.xml"));
                if (precannedFiles == null)
                {
                    // A missing or unreadable Features.xml stops the copy but is reported as a
                    // warning rather than a failure.
                    throw new DataConfigurationWarningException("Precanned data configuration file is missing. Precanned files will not be copied.");
                }

                // Only groups whose feature list passes the license predicate contribute files,
                // and their file lists are flattened into one sequence.
                var filteredPrecannedFiles = precannedFiles.Group.Where(x => FeatureListMatchesCurrentLicenses(x.Features, featurePredicate)).SelectMany(x => x.File);

                List<string> filesNotCopied = new List<string>();

                foreach (FilesGroupFile file in filteredPrecannedFiles)
                {
                    
                    // Each file is attempted even after earlier ones fail, so every failed source
                    // can be collected into a single message.
                    if (!CopyFileToOperationalFolder(rootPath, sourceFolder, file))
                    { 
                        filesNotCopied.Add( file.Source) ; 
                    }
                }

                if (filesNotCopied.Any())
                {
                    throw new DataConfigurationWarningException
                        ("The following files were not copied to a data root folder:\r\n- " +
                        string.Join("\r\n- ", filesNotCopied));
                }
            }
            catch(DataConfigurationWarningException )
            {
                // Rethrown as-is so it is not wrapped by the general handler below.
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write.Error("Failed to move assay files to a new folder.", ex);
                throw new ApplicationUserMessageException("Failed to move assay files to a new folder.", ex);
            }
        }


        /// <summary>
        /// Paths are built by plain concatenation, so entries must start with a separator. For
        /// example, "C:\App\Precanned" plus "/Protocols/a.xml" gives
        /// "C:\App\Precanned\Protocols\a.xml". An empty Destination reuses Source under the root.
        /// The result is false when the source is missing or the copy throws. An existing
        /// destination is left untouched and still counts as success.
        /// </summary>
        private static bool CopyFileToOperationalFolder(string rootPath, string sourceFolder, FilesGroupFile file)
        {
            string sourcePath = sourceFolder + file.Source.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

            var destination = string.IsNullOrEmpty(file.Destination) ? file.Source : file.Destination;
            string destinationPath = rootPath + destination.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

            try
            {
                // The destination directory is created before the source is checked, so a missing
                // source can still leave an empty folder behind.
                var destinationFolder = Path.GetDirectoryName(destinationPath);
                if (!string.IsNullOrEmpty(destinationFolder))
                {
                    if (!Directory.Exists(destinationFolder))
                    {
                        Directory.CreateDirectory(destinationFolder);
                    }
                }

                if (!File.Exists(sourcePath))
                {
                    Logger.Write.Warn("The precanned file '" + file.Source + "' does not exist. The copy operation will be skipped.");
                    return false;
                }
                if (!File.Exists(destinationPath))
                {
                    File.Copy(sourcePath, destinationPath);
                }
                else
                {
                    Logger.Write.Info("Precanned file " + Path.GetFileName(sourcePath) + " already exists in destination folder and will not be overwritten.");
                }

                return true;
            }
            catch (IOException ex)
            {
                Logger.Write.Warn("Error occurred while copying a precanned file " + file.Source + " to " + destinationPath + ".", ex);

                return false;
            }
            catch (Exception ex)
            {
                Logger.Write.Error(String.Format("Failed to copy assay file:{0} to a new folder.", file), ex);
                return false;
            }
        }

        /// <summary>
        /// An empty list matches everything. Otherwise each comma-separated entry must hold, and a
        /// leading "!" negates it. For example, "A,!B" passes only when A is licensed and B is not.
        /// Entries are not trimmed, so spaces reach the predicate.
        /// </summary>
        private static bool FeatureListMatchesCurrentLicenses(string precannedFileFeatures, Predicate<string> featurePredicate)
        {
            if (string.IsNullOrEmpty(precannedFileFeatures))
            {
                return true;
            }

            string[] features = precannedFileFeatures.Split(',');
            try
            {
                // Any exception from the predicate is turned into a warning so that initialization
                // reports it as a partial success.
                return features.All(f => f.StartsWith("!") ? !featurePredicate(f.Substring(1)) : featurePredicate(f));
            }
            catch (Exception)
            {
                throw new DataConfigurationWarningException("made210. Feature recognition failed.");
            }

        }

        /// <summary>
        /// Binds the feature predicate up front, so callers of IAssayDataFolder only supply the
        /// root path to Init.
        /// </summary>
        private class AssayDataFolderInitializer : IAssayDataFolder
        {
            private readonly AdminData adminData;
            private readonly Predicate<string> featurePredicate;

            public AssayDataFolderInitializer(AdminData adminData, Predicate<string> featurePredicate)
            {
                this.adminData = adminData;
                // The null check runs when the initializer is built, not later when Init calls it.
                if (featurePredicate == null)
                {
                    throw new ArgumentNullException("featurePredicate");
                }

                this.featurePredicate = featurePredicate;
            }

            public void Init(string dataRootFolderPath)
            {
                adminData.InitializeDataRootFolder(dataRootFolderPath, featurePredicate);
            }
        }
    }
}
