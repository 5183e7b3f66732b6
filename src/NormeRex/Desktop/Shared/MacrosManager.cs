/*
 * Builds the macro tables that expand placeholder tokens such as <CurrentUser> or
 * <MyResultsFolder> in configured file paths, and uses them to work out where results and exported
 * reports are written. Each table maps a token either to its live value or, when a descriptions
 * flag is set, to a help text, so the same code serves both display and substitution. Live values
 * come from the system clock, the Windows or client login, and three services resolved from a
 * Unity container. InitDependencyContainer must set that container before any other public method
 * is used. The path methods choose a FilePath template and hand it, with the macros, to
 * TargetPathHelper.
 */
#region Using
using static NormeRex.Desktop.Shared.EnhancedSecurity;
using NormeRex.ImportMethods;
using static NormeRex.Common.Logger;
using NormeRex.Data;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Interfaces.Desktop;
using NormeRex.PlugIns.ImportMethod;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using Unity;
#endregion

namespace NormeRex.Desktop.Shared
{
	public static class MacrosManager
	{
		#region Private Constants
        private const string CURRENT_DATE_SHORT_DESCRIPTION = "Current date short string formatted as specified in Windows Regional Settings.";
        private const string CURRENT_DATE_LONG_DESCRIPTION = "Current date long string formatted as specified in Windows Regional Settings.";
        private const string CURRENT_TIME_DESCRIPTION = "Current time string formatted as specified in Windows Regional Settings.";
        private const string CURRENT_USER_DESCRIPTION = "Logged in username without domain prefix.";
        private const string PROTOCOL_FILENAME_DESCRIPTION = "Current protocol file name without extension.";
        private const string RESULTS_FOLDER_PATH_DESCRIPTION = "Current Results folder full path as configured in NormeRex Explorer.";
        private const string REPORTS_FOLDER_PATH_DESCRIPTION = "Current Reports folder full path as configured in NormeRex Explorer.";
        private const string RESULTS_FOLDER_PATH_MACRO = "<MyResultsFolder>";
        private const string REPORTS_FOLDER_PATH_MACRO = "<MyReportsFolder>";
        private const string PROTOCOL_FILENAME_MACRO = "<ProtocolName>";
        private const string CALCULATION_VERSION_DESCRIPTION = "Calculation Version Number associated with the report";
        private const string PROTOCOL_FILENAME_EXTENDED_DESCRIPTION = "Full path to protocol file (including folder and extension)";
        private const string RESULTS_FILENAME_DESCRIPTION = "Main results filename (excluding folder and extension)";
        private const string RESULTS_FILENAME_EXTENDED_DESCRIPTION = "Main results filename (including folder and extension)";
        private const string PC_NAME_DESCRIPTION = "The name of this local computer.";
        private const string MAD_VERSION_DESCRIPTION = "The version number of MAD";
        #endregion

        #region Private fields
        /// <summary>
        /// Set only through InitDependencyContainer. The properties below resolve their service
        /// from it on every access, so a replaced container takes effect on the next call.
        /// </summary>
        private static IUnityContainer _dependencyContainer;
        #endregion

        #region Private properties
        private static IDynamicMacroProvider DynamicMacroProvider => _dependencyContainer.Resolve<IDynamicMacroProvider>();
        private static IAdminData AdminData => _dependencyContainer.Resolve<IAdminData>();
        private static IAssayPackageExports AssayPackageExports => _dependencyContainer.Resolve<IAssayPackageExports>();
        #endregion

        #region Public methods
        /// <summary>
        /// Disposes any previously held container before storing the new one, so the static class
        /// takes over the lifetime of whatever container it holds.
        /// </summary>
        public static void InitDependencyContainer(IUnityContainer dependencyContainer)
        {
	        _dependencyContainer?.Dispose();
	        _dependencyContainer = dependencyContainer;
        }

        public static Dictionary<string, string> GetExportMacrosCollection(bool getDescriptions = false)
        {
	        // The six fixed entries are added first, so on a key clash they win over metadata
	        // entries. With getDescriptions false, each date or time entry reads DateTime.Now
	        // separately and formats it with the current culture's short date, long date or long
	        // time pattern. <CurrentUser> and <CurrentUserFullName> come from Client when it is
	        // enabled and from the local Windows account otherwise.
	        var exportMacros = new Dictionary<string, string>
	        {
		        {
			        "<CurrentDateShort>",
			        getDescriptions ? CURRENT_DATE_SHORT_DESCRIPTION : DateTime.Now.ToShortDateString()
		        },
		        {
			        "<CurrentDateLong>",
			        getDescriptions ? CURRENT_DATE_LONG_DESCRIPTION : DateTime.Now.ToLongDateString()
		        },
		        {
			        "<CurrentTime>",
			        getDescriptions ? CURRENT_TIME_DESCRIPTION : DateTime.Now.ToLongTimeString()
		        },
		        {
			        "<CurrentUser>",
			        getDescriptions
				        ? CURRENT_USER_DESCRIPTION
				        : (!Client.IsEnabled ? GetLocalCurrentUserLoginName() : Client.LoggedInUserName)
		        },
		        {
			        "<CurrentUserFullName>",
			        getDescriptions
				        ? CURRENT_USER_DESCRIPTION
				        : (!Client.IsEnabled ? GetLocalCurrentUserUserFullNameDisplayName() : Client.LoggedInUserFullName)
		        },
		        {
			        PROTOCOL_FILENAME_MACRO,
			        getDescriptions ? PROTOCOL_FILENAME_DESCRIPTION : AssayPackageExports.GetProtocolFileNameBase()
		        }
	        };

	        var destination = exportMacros;
	        // A metadata key that is already present is kept as it is, and the clash is only
	        // logged at Info level. The default comparer is case-sensitive, so keys that differ
	        // only in letter case are both added.
	        foreach (var item in GetMetaDataMacrosCollection(getDescriptions))
		        if (destination.ContainsKey(item.Key))
			        Write.Info(string.Format("A duplicate macro was found for a key \"{0}\". Current value: {1}, proposed value: {2}.", item.Key, destination[item.Key], item.Value));
		        else
			        destination[item.Key] = item.Value;

	        return destination;
        }

        /// <summary>
        /// Lazy iterator: nothing is read until enumeration, and every enumeration calls
        /// AssayPackageExports again, so two passes can yield different values. These entries are
        /// not merged into GetExportMacrosCollection.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> GetMtaTextMacros(bool getDescriptions = false)
        {
	        yield return new KeyValuePair<string, string>("<CalculationVersion>", getDescriptions ? CALCULATION_VERSION_DESCRIPTION : AssayPackageExports.GetNextCalculatedVersionNumber());
            yield return new KeyValuePair<string, string>("<ProtocolFilename>", getDescriptions ? PROTOCOL_FILENAME_EXTENDED_DESCRIPTION : AssayPackageExports.GetProtocolFileName());
            yield return new KeyValuePair<string, string>("<ResultsName>", getDescriptions ? RESULTS_FILENAME_DESCRIPTION : AssayPackageExports.GetResultsFileNameBase());
            yield return new KeyValuePair<string, string>("<ResultsFilename>", getDescriptions ? RESULTS_FILENAME_EXTENDED_DESCRIPTION : AssayPackageExports.GetResultsFileName());
            yield return new KeyValuePair<string, string>("<PCName>", getDescriptions ? PC_NAME_DESCRIPTION : Environment.MachineName);
            yield return new KeyValuePair<string, string>("<NormeRexDesktopVersion>", getDescriptions ? MAD_VERSION_DESCRIPTION : AssayPackageExports.GetNormeRexDesktopVersion());
        }

        public static KeyValuePair<string, string> GetResultsFolderPathMacro(bool getDescription = false)
        {
	        // The result goes through AppendIfMissing with a backslash whether it holds the folder
	        // path or the description text.
	        return new KeyValuePair<string, string>(RESULTS_FOLDER_PATH_MACRO, (getDescription ? RESULTS_FOLDER_PATH_DESCRIPTION : AdminData.ResultsFolderPath).AppendIfMissing(@"\"));
        }

        public static KeyValuePair<string, string> GetReportsFolderPathMacro(bool getDescription = false)
        {
	        return new KeyValuePair<string, string>(REPORTS_FOLDER_PATH_MACRO, (getDescription ? REPORTS_FOLDER_PATH_DESCRIPTION : AdminData.ReportsFolderPath).AppendIfMissing(@"\"));
        }

        /// <summary>
        /// The template comes from GetOrCreateResultsNamingConfig. The macro table is rebuilt on
        /// each call, so date and time tokens reflect the moment of the call.
        /// </summary>
        public static string GetResultsFilePath(string extension)
        {
            return TargetPathHelper.GetUniqueFilePath(GetOrCreateResultsNamingConfig(), extension, GetExportMacrosCollection(), GetResultsFolderPathMacro());
        }

        public static void ParseNamingSettings(out string cleanFolder, out string cleanFileName)
        {
            // Takes the same inputs as GetResultsFilePath but returns the folder and the file name
            // separately through the out parameters instead of a single unique path.
            TargetPathHelper.GenerateCleanFilePath(GetOrCreateResultsNamingConfig(), GetExportMacrosCollection(), GetResultsFolderPathMacro(), out cleanFolder, out cleanFileName);
        }

        public static FilePath GetOrCreateResultsNamingConfig()
        {
	        // Picks the first config path whose file name equals ResultsNaming.filepath.xml,
	        // ignoring case and whatever its folder. If none is found, it returns the default
	        // template of <MyResultsFolder> plus <ProtocolName> and writes nothing to disk.
	        var resultsNamingConfigPath = AssayPackageExports.GetFilePathConfigPaths().FirstOrDefault(cfgFilePath =>
		        Path.GetFileName(cfgFilePath).EqualsIgnoreCase("ResultsNaming.filepath.xml"));

            return !string.IsNullOrEmpty(resultsNamingConfigPath) ? resultsNamingConfigPath.DeserializeFile<FilePath>() : GetDefaultResultsFilePath();
        }

        public static string GetExportedReportFilePath(string extension, FilePath destinationOverride, bool ignoreExportSettings = false, bool considerResultsFileNaming = false)
        {
	        var filePathPaths = AssayPackageExports.GetFilePathConfigPaths().ToList();
	        var resultsConfigPath = AssayPackageExports.GetResultsExportConfigPaths().FirstOrDefault();
	        FilePath uniqueFilePath;

	        // Order of precedence: an explicit override comes first. Next is the Destination of
	        // the first results export config, unless ignoreExportSettings is set. Next, when
	        // considerResultsFileNaming is set and at least one file-path config exists, the
	        // results naming file name is used in the reports folder. Otherwise the protocol base
	        // name is used, or the results base name if that is empty, in the reports folder.
	        if (destinationOverride != null)
	        {
		        uniqueFilePath = destinationOverride;
	        }
	        else if (!ignoreExportSettings && !string.IsNullOrEmpty(resultsConfigPath))
            {
	            uniqueFilePath = resultsConfigPath.DeserializeFile<ResultsExport>().Destination;
            }
            else if (considerResultsFileNaming && filePathPaths.Any())
            {
	            // Uses the same results naming config as results paths.
	            var resultsNamingConfig = GetOrCreateResultsNamingConfig();

	            // If file-path configs exist but none is ResultsNaming.filepath.xml, the naming
	            // config is the default one. FileName is then the <ProtocolName> token itself,
	            // handed on together with the macro table.
	            uniqueFilePath = new FilePath
	            {
		            //allow the file name override
		            FileName = resultsNamingConfig.FileName,
		            Folder = AdminData.ReportsFolderPath //always overridden to the default reports path
	            };
            }
            else
            {
	            var protocolName = AssayPackageExports.GetProtocolFileNameBase();
	            uniqueFilePath = new FilePath
	            {
		            FileName = !string.IsNullOrEmpty(protocolName) ? protocolName : AssayPackageExports.GetResultsFileNameBase(),
		            Folder = AdminData.ReportsFolderPath
	            };
            }

	        // Unlike results paths, the folder macro supplied here is <MyReportsFolder>, paired
	        // with the reports folder path.
	        return TargetPathHelper.GetUniqueFilePath(uniqueFilePath, extension, GetExportMacrosCollection(), GetReportsFolderPathMacro());
        }

        public static FilePath GetDefaultResultsFilePath()
        {
            // A template made only of tokens; it gets concrete values once paired with the macro
            // table and the folder macro.
            return new FilePath
            {
                Folder = RESULTS_FOLDER_PATH_MACRO,
                FileName = PROTOCOL_FILENAME_MACRO
            };
        }

        public static FilePath GetDefaultReportsFilePath()
        {
            // Same token file name as the results default, with the reports folder token in place
            // of the results one.
            return new FilePath
            {
                Folder = REPORTS_FOLDER_PATH_MACRO,
                FileName = PROTOCOL_FILENAME_MACRO
            };
        }
		#endregion

		#region Private methods

		private static Dictionary<string, string> GetMetaDataMacrosCollection(bool getDescriptions = false)
        {
            // With descriptions the value is the metadata LongName, otherwise its Value.
            var converterFunc = getDescriptions ? (Func<MetaData, string>) (x => x.LongName) : (x => x.Value);
            var collection = new Dictionary<string, string>();
            // Only metadata whose ShortName equals DataFilename, ignoring case, is taken. Each key
            // wraps the ShortName in angle brackets and keeps its own casing, for example
            // <DataFilename>.
            foreach (var metaData in DynamicMacroProvider
                .GetMetaData().Where(x => x.ShortName.EqualsIgnoreCase("DataFilename")))
            {
                var key = $"<{metaData.ShortName}>";

                // A repeat of an exact key keeps the first entry and only logs the clash.
                if (collection.ContainsKey(key))
                    Write.Info($"A duplicate metadata was found for a key \"{key}\". Current value: {collection[key]}, proposed value: {metaData.Value}.");
                else
                    collection.Add(key, converterFunc(metaData));
            }

            return collection;
        }

        private static string GetLocalCurrentUserLoginName()
        {
            var name = WindowsIdentity.GetCurrent().Name;
            return name.Split('\\').Last();
        }

        private static string GetLocalCurrentUserUserFullNameDisplayName()
        {
            // Any exception from the lookup is logged as a warning rather than thrown. Both that
            // case and a null or empty display name fall back to the login name.
            try
            {
                var authenticatedUser = NormeRex.Security.Common.WinUsers.CurrentUser;
                if (!string.IsNullOrEmpty(authenticatedUser?.DisplayName))
                    return authenticatedUser.DisplayName;
            }
            catch (Exception e)
            {
                Write.Warn("Unable to retrieve current user UserPrincipal instance.", e);
            }

            return GetLocalCurrentUserLoginName();
        }
		#endregion
	}
}
