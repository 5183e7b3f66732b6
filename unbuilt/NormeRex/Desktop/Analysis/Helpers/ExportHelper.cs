/*
 * Builds the macro tables and target file paths used when results and reports are exported. A
 * macro maps a token in angle brackets, such as "<CurrentUser>", to either a live value or a
 * readable description, depending on the getDescriptions flag. GetExportMacrosCollection merges
 * fixed date, user and protocol macros with metadata macros from the data hub, while the folder
 * macros are built separately. Each path method picks a FilePath template and hands it, with the
 * macros and one folder macro, to TargetPathHelper. The template comes from the protocol's
 * ResultsNaming.filepath.xml, a ResultsExport config, or the protocol name in the configured
 * results or reports folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using NormeRex.Common.Desktop.Configuration;
using NormeRex.Data;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using System.Windows;
using NormeRex.Common;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.ViewModels;

namespace NormeRex.Desktop.Analysis.Helpers
{
    public static class ExportHelper
    {
        #region Private Methods

        /// <summary>
        /// Turns hub metadata into "&lt;ShortName&gt;" macros, keeping only entries whose ShortName
        /// is "DataFilename", so the result holds at most the single key "&lt;DataFilename&gt;".
        /// The first matching entry wins and later duplicates are only logged. With getDescriptions
        /// true the entry's LongName is stored instead of its Value.
        /// </summary>
        private static Dictionary<string, string> GetMetaDataMacroses(AssayProtocolDataHub dataHub, bool getDescriptions)
        {
            // The explicit Func cast gives the conditional operator a type, since two bare lambdas
            // have none.
            var getValue = getDescriptions ? (Func<ImportMethods.MetaData, string>) (m => m.LongName) : (m => m.Value);

            var result = new Dictionary<string, string>();

            var entries = dataHub.GetMetaData().Where(x => x.ShortName == "DataFilename").ToList();

            foreach (var entry in entries)
            {
                var key = string.Format("<{0}>", entry.ShortName);
                if (result.ContainsKey(key))
                    Logger.Write.Info(string.Format(
                        "A duplicate meta data was found for a key \"{0}\". Current value: {1}, proposed value: {2}.",
                        key, result[key], entry.Value));
                else
                    result.Add(key, getValue(entry));
            }

            return result;
        }

        private static string ProtocolFileNameWithoutExtension(AssayProtocolDataHub dataHub)
        {
            // ProtocolName may carry a folder and extension: "C:\Protocols\Assay.xml" becomes
            // "Assay".
            return Path.GetFileNameWithoutExtension(dataHub.Settings.ProtocolName);
        }

        private static string GetCurrentUserName()
        {
            var windowsIdentity = WindowsIdentity.GetCurrent();
            if (windowsIdentity != null)
                return windowsIdentity.Name.Split('\\').Last();
            return "";
        }

        #endregion

        #region Export Macroses

        /// <summary>
        /// These texts replace the live values when callers ask for descriptions, for example to
        /// list the available macros.
        /// </summary>
        private const string CurrentDateShortDescription = "Current date short string formatted as specified in Windows Regional Settings.";
        private const string CurrentDateLongDescription = "Current date long string formatted as specified in Windows Regional Settings.";
        private const string CurrentTimeDescription = "Current time string formatted as specified in Windows Regional Settings.";
        private const string CurrentUserDescription = "Logged in user name without domain prefix.";
        private const string ProtocolNameDescription = "Current protocol file name without extension.";
        private const string ResultFolderDescription = "Current Results folder full path as configured in NormeRex Explorer.";
        private const string ReportsFolderDescription = "Current Reports folder full path as configured in NormeRex Explorer.";

        /// <summary>
        /// Values are computed at call time, so the date and time macros reflect the moment of the
        /// call. The fixed keys are added first, so a metadata macro with the same key cannot
        /// replace them; the clash is only logged.
        /// </summary>
        public static Dictionary<string, string> GetExportMacrosCollection(AssayProtocolDataHub dataHub, bool getDescriptions = false)
        {
            var result = new Dictionary<string, string>();
            result.Add("<CurrentDateShort>", getDescriptions ? CurrentDateShortDescription : DateTime.Now.ToShortDateString());
            result.Add("<CurrentDateLong>", getDescriptions ? CurrentDateLongDescription : DateTime.Now.ToLongDateString());
            result.Add("<CurrentTime>", getDescriptions ? CurrentTimeDescription : DateTime.Now.ToLongTimeString());
            result.Add("<CurrentUser>", getDescriptions ? CurrentUserDescription : GetCurrentUserName());
            result.Add("<ProtocolName>", getDescriptions ? ProtocolNameDescription : ProtocolFileNameWithoutExtension(dataHub));
           
            var meta = GetMetaDataMacroses(dataHub, getDescriptions);
            foreach (var entry in meta)
            {
                if (result.ContainsKey(entry.Key))
                    Logger.Write.Info(string.Format(
                        "A duplicate macro was found for a key \"{0}\". Current value: {1}, proposed value: {2}.",
                        entry.Key, result[entry.Key], entry.Value));
                else
                    result[entry.Key] = entry.Value;
            }

            return result;
        }

        /// <summary>
        /// The folder macro is kept out of GetExportMacrosCollection and passed separately to
        /// TargetPathHelper, with the results folder here and the reports folder in the sibling
        /// method.
        /// </summary>
        public static KeyValuePair<string, string> GetResultsFolderPathMacro(bool getDescription = false)
        {
            var key = "<MyResultsFolder>";
            var value = getDescription ? ResultFolderDescription : AdminData.ResultsFolderPath;
            // Trailing backslashes are removed, so "\\server\share\" becomes
            // "\\server\share". This also applies to the description text.
            value = value.TrimEnd('\\');
            return new KeyValuePair<string, string>(key, value);
        }

        public static KeyValuePair<string, string> GetReportsFolderPathMacro(bool getDescription = false)
        {
            var key = "<MyReportsFolder>";
            var value = getDescription ? ReportsFolderDescription :AdminData.ReportsFolderPath;
            value = value.TrimEnd('\\');
            return new KeyValuePair<string, string>(key, value);
        }

        #endregion

        #region File Paths For each Export Button

        
        /// <summary>
        /// Returns a unique results file path for the given extension. The protocol's
        /// ResultsNaming.filepath.xml template is used when one is listed, matched by file name
        /// only with the first match winning. Otherwise the protocol file name in the admin results
        /// folder is used. A null hub or null Settings throws ArgumentNullException.
        /// </summary>
        public static string GetResultsFilePath(AssayProtocolDataHub dataHub, string extension)
        {
            if (dataHub == null) throw new ArgumentNullException("dataHub");
            if (dataHub.Settings == null) throw new ArgumentNullException("dataHub.Settings");

            var namingFilePath = dataHub.Settings.Protocol.FilePathConfigPaths.FirstOrDefault(p => Path.GetFileName(p) == "ResultsNaming.filepath.xml");
            FilePath path;
            if (!string.IsNullOrEmpty(namingFilePath))
            {
                path = NormeRexObjectSerializer.DeserializeFile<FilePath>(namingFilePath);
            }
            else
            {
                path = new FilePath
                {
                    FileName = ProtocolFileNameWithoutExtension(dataHub),
                    Folder = AdminData.ResultsFolderPath
                };
            }

            return TargetPathHelper.GetUniqueFilePath(path, extension, GetExportMacrosCollection(dataHub), GetResultsFolderPathMacro());
        }

        /// <summary>
        /// Chooses the template exactly as GetResultsFilePath does, but returns the expanded folder
        /// and file name separately through the out parameters instead of one unique path.
        /// </summary>
        public static void ParseNamingSettings(AssayProtocolDataHub dataHub, out string cleanFolder, out string cleanFileName)
        {
            if (dataHub == null) throw new ArgumentNullException("dataHub");
            if (dataHub.Settings == null) throw new ArgumentNullException("dataHub.Settings");

            var namingFilePath = dataHub.Settings.Protocol.FilePathConfigPaths.FirstOrDefault(p => Path.GetFileName(p) == "ResultsNaming.filepath.xml");

            FilePath path;
            if (!string.IsNullOrEmpty(namingFilePath))
            {
                path = NormeRexObjectSerializer.DeserializeFile<FilePath>(namingFilePath);
            }
            else
            {
                path = new FilePath
                {
                    FileName = ProtocolFileNameWithoutExtension(dataHub),
                    Folder = AdminData.ResultsFolderPath
                };
            }

            TargetPathHelper.GenerateCleanFilePath(path, GetExportMacrosCollection(dataHub), GetResultsFolderPathMacro(), out cleanFolder, out cleanFileName);
        }

        /// <summary>
        /// The template is chosen in this order: the Destination of the protocol's ResultsExport
        /// config; then, only when considerResultsFileNaming is true, the results naming file name;
        /// otherwise the protocol name. In the last two cases the reports folder is used. Unlike
        /// the results methods, a null Settings throws ArgumentException.
        /// </summary>
        public static string GetExportedReportFilePath(AssayProtocolDataHub dataHub, string extension, bool considerResultsFileNaming = false)
        {
            if (dataHub == null) throw new ArgumentNullException("dataHub");
            if (dataHub.Settings == null) throw new ArgumentException("DataHub was not initialized properly.");

            var protocol = dataHub.Settings.Protocol;
            var exportConfigPath = protocol.ResultsExportConfigPath;

            FilePath path;
            if (!string.IsNullOrEmpty(exportConfigPath))
            {
                path = NormeRexObjectSerializer.DeserializeFile<ResultsExport>(exportConfigPath).Destination;
            }
            else if (considerResultsFileNaming && protocol.FilePathConfigPaths.Any(p => Path.GetFileName(p) == "ResultsNaming.filepath.xml"))
            {
                // The same results naming config as the results methods.
                var sourcePath = NormeRexObjectSerializer.DeserializeFile<FilePath>(protocol.FilePathConfigPaths.First(p => Path.GetFileName(p) == "ResultsNaming.filepath.xml"));
                // Only FileName is taken from the naming config; its folder is replaced by the
                // reports folder, so reports never land in the results location.
                path = new FilePath
                {
                    FileName = sourcePath.FileName,
                    Folder = AdminData.ReportsFolderPath
                };

            }
            else
            {
                path = new FilePath
                {
                    FileName = ProtocolFileNameWithoutExtension(dataHub),
                    Folder = AdminData.ReportsFolderPath
                };
            }

            return TargetPathHelper.GetUniqueFilePath(path, extension, GetExportMacrosCollection(dataHub), GetReportsFolderPathMacro());
        }

        /// <summary>
        /// Returns unexpanded tokens, "&lt;MyResultsFolder&gt;" and "&lt;ProtocolName&gt;". These
        /// are the same keys that GetResultsFolderPathMacro and GetExportMacrosCollection supply,
        /// so the template can be expanded later with those macros.
        /// </summary>
        public static FilePath GetDefaultResultsFilePath()
        {
            return
                new FilePath {Folder = GetResultsFolderPathMacro().Key, FileName = "<ProtocolName>"}
                ;
        }

        /// <summary>
        /// Same as the results default, but the folder token is "&lt;MyReportsFolder&gt;".
        /// </summary>
        public static FilePath GetDefaultReportsFilePath()
        {
            return
                new FilePath { Folder = GetReportsFolderPathMacro().Key, FileName = "<ProtocolName>" };
        }

        #endregion
    }
}
