/*
 * Adapts an AssayProtocolDataHub to the macro-provider, admin-data and package-export plug-in
 * interfaces. Protocol and results paths come from the hub's settings, and folder paths come from
 * the static AdminData configuration. Every member reads its value when it is called, so callers
 * always see the hub's current state. Instances are made only through Create, which passes the hub
 * to a constructor that rejects null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using NormeRex.Common.Desktop.Configuration;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.ImportMethods;
using NormeRex.Common.Logger;
using NormeRex.PlugIns.Interfaces.Desktop;

namespace NormeRex.Desktop.Analysis.Helpers
{
    public class DataHubDynamicMacro : IDynamicMacroProvider, IAdminData, IAssayPackageExports
    {
        private readonly AssayProtocolDataHub dataHub;

        /// <summary>
        /// Rejecting null here lets the other members use the hub field without checking it again.
        /// </summary>
        private DataHubDynamicMacro(AssayProtocolDataHub dataHub)
        {
            if (dataHub == null)
            {
                throw new ArgumentNullException("dataHub");
            }

            this.dataHub = dataHub;
        }

        /// <summary>
        /// Create a new dynamic macro provider from an AssayProtocolDataHub
        /// </summary>
        public static DataHubDynamicMacro Create(AssayProtocolDataHub dataHub)
        {
            return new DataHubDynamicMacro(dataHub);
        }

        public string ReportsFolderPath
        {
            get { return AdminData.ReportsFolderPath; }
        }

        public string ResultsFolderPath
        {
            get { return AdminData.ResultsFolderPath; }
        }

        public string GetProtocolFileNameBase()
        {
            string protocolFileNameBase = Path.GetFileNameWithoutExtension(this.dataHub.Settings.ProtocolName);
            return protocolFileNameBase;
        }

        public string GetProtocolFileName()
        {
            return this.dataHub.Settings.OriginalProtocolPath;
        }

        public string GetNormeRexDesktopVersion()
        {
            return AssayProtocolDataHub.AppVersion.ToString();
        }
        public string GetNextCalculatedVersionNumber()
        {
            var hasUserChangesInt = this.dataHub.HasUserChanges ? 1 : 0;
            // When Settings, Results or Latest is null the result is 1. Otherwise it is the stored
            // version count, plus one if the hub has unsaved user changes. Example: 3 stored
            // versions with user changes gives "4", and without changes gives "3".
            long nextCalculatedVersionNumber = this.dataHub.Settings?.Results?.Latest == null ? 1 : this.dataHub.Settings.Results.NumberVersions + hasUserChangesInt;
            // The invariant culture keeps the digits free of culture-specific formatting when they
            // are used in paths or macros.
            return nextCalculatedVersionNumber.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets the protocol current results file path's name without the extension
        /// </summary>
        public string GetResultsFileNameBase()
        {
            // Going through GetResultsFileName means both members follow the same path that the
            // hub reports for the current results.
            var resultsFileName = this.GetResultsFileName();
            var resultsFileNameBase = Path.GetFileNameWithoutExtension(resultsFileName);
            return resultsFileNameBase;
        }

        public string GetResultsFileName()
        {
            return this.dataHub.GetResultsFilePath();
        }

        public IEnumerable<MetaData> GetMetaData()
        {
            return this.dataHub.GetMetaData();
        }

        public IEnumerable<string> GetFilePathConfigPaths()
        {
            // When settings are absent, this member throws InvalidOperationException rather than
            // returning an empty list.
            if(dataHub?.Settings == null)
            {
                throw new InvalidOperationException("The application data is inconsistent.");
            }

            return this.dataHub.Settings.Protocol.FilePathConfigPaths;
        }

        public string GetResultsExportConfigPath()
        {
            return this.dataHub.Settings.Protocol.ResultsExportConfigPath;
        }
    }
}
