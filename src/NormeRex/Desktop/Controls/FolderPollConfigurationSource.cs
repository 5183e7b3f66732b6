/*
 * Turns a watched folder and its launch settings into two outputs: a readable list of the steps a
 * launch will perform, and a process configuration for one protocol path. GetActionsDescriptions
 * reads only the launch parameters. GetConfiguration pairs the folder with a ProcessToLaunch built
 * from the analysis app path, the given protocol path, the argument string and the Exit flag. All
 * state is set in the constructor and exposed through get-only properties, so calls can come in
 * any order.
 */
using System;
using System.Collections.Generic;
using NormeRex.CommandLine;
using NormeRex.CommandLine.Desktop;
using NormeRex.Desktop.FolderPoll;
using NormeRex.PlugIns;
using NormeRex.PlugIns.External;
using NormeRex.PlugIns.Reporting;
using ReportFormat = NormeRex.PlugIns.Reporting.ReportFormat;

namespace NormeRex.Desktop.Controls
{
    /// <summary>
    ///     A source of the configuration for the specific FolderPolling use case.
    /// </summary>
    public class FolderPollConfigurationSource
    {
        /// <summary>
        ///     A new source.
        /// </summary>
        internal FolderPollConfigurationSource(WatchedFolder folder, AnalysisLaunchParameters launchParameters,
                                               string analysisAppPath, string args)
        {
            // Only folder and launchParameters are rejected when null; analysisAppPath and args
            // are stored as given, null included.
            if (folder == null)
            {
                throw new ArgumentNullException(nameof(folder));
            }
            Folder = folder;
            LaunchParameters = launchParameters ?? throw new ArgumentNullException(nameof(launchParameters));
            AnalysisAppPath = analysisAppPath;
            Args = args;
        }

        public WatchedFolder Folder { get; }
        private AnalysisLaunchParameters LaunchParameters { get; }
        private string AnalysisAppPath { get; }
        private string Args { get; }

        /// <summary>
        ///     The list of the actions will be performed by the launch.
        /// </summary>
        public IEnumerable<string> GetActionsDescriptions()
        {
            // Import is always listed first, and the optional steps follow in a fixed order.
            yield return "Measurement data is imported";

            if (LaunchParameters.Calculate)
            {
                yield return "Analysis is performed";
            }

            if (LaunchParameters.ReportFormat != ReportFormat.None)
            {
                // The label is the format's enum name in upper case.
                var format = LaunchParameters.ReportFormat.ToString().ToUpper();
                yield return format + " file is created";
                // The open step appears only when a report is created and ReportNoLaunch is false.
                if (!LaunchParameters.ReportNoLaunch)
                {
                    yield return format + " file is opened";
                }
            }

            if (LaunchParameters.Print)
            {
                yield return "Report is printed";
            }
            if (LaunchParameters.Exit)
            {
                yield return "NormeRex Analysis window is closed";
            }
        }

        /// <summary>
        ///     The Configuration object for the specific protocol path can be retrieved by this method.
        /// </summary>
        public IProcessConfiguration GetConfiguration(string protocolPath)
        {
            // Each call builds a new configuration, and Exit is the only launch parameter passed
            // on to the process.
            return new FolderPollConfiguration(Folder, new ProcessToLaunch(AnalysisAppPath, protocolPath, Args, LaunchParameters.Exit));
        }
    }
}
