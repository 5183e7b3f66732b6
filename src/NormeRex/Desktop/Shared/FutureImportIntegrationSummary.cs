using System;
using System.Collections.Generic;

namespace NormeRex.Desktop.Shared
{
    /// <summary>
    /// Integration summary that tells what actions were performed
    /// Future import saves this summary where necessary so that caller app may provide corresponding actions
    /// </summary>
    public class FutureImportIntegrationSummary
    {
        /// <summary>
        /// Polling folder
        /// </summary>
        public String PollingFolder { get; set; }

        /// <summary>
        /// Is sub-folders included
        /// </summary>
        public Boolean IsIncludeSubFolders { get; set; }

        /// <summary>
        /// File filter
        /// </summary>
        public String FileFilter { get; set; }

        /// <summary>
        /// Is measurements calculated automatically
        /// </summary>
        public Boolean IsIncludeCalc { get; set; }

        /// <summary>
        /// Is app closed automatically
        /// </summary>
        public Boolean IsIncludeExit { get; set; }

        /// <summary>
        /// Is report printed automatically
        /// </summary>
        public Boolean IsIncludePrint { get; set; }

        /// <summary>
        /// Is report exported automatically
        /// </summary>
        public Boolean IsIncludeExportReport { get; set; }

        /// <summary>
        /// Selected report file type
        /// </summary>
        public ReportFormat SelectedFileType { get; set; }

        /// <summary>
        /// Is report launched automatically
        /// </summary>
        public Boolean IsLaunchExportedReport { get; set; }

        /// <summary>
        /// Is auto LOGON performed
        /// </summary>
        public Boolean IsIncludeAutoLogIn { get; set; }


        /// <summary>
        /// Iterator method that auto-formats needed actions into descriptions
        /// This method is used to communicate actions to UI designer
        /// </summary>
        /// <returns></returns>
        public IEnumerable<String> GetActionsDescriptions()
        {
            // Always the first entry, so the list is never empty even when every flag is false;
            // the remaining entries keep the order in which the steps run.
            yield return "Measurement data is imported";

            if(IsIncludeCalc)
                yield return "Analysis is performed";

            // Computed once, before either flag is checked, so the created and opened entries name
            // the same format, for example "PDF file is created", if the enum name is Pdf.
            String sDstFormat = SelectedFileType.ToString().ToUpperInvariant();

            if (IsIncludeExportReport)
                yield return String.Format("{0} file is created", sDstFormat);

            // Checked on its own, not nested under IsIncludeExportReport, so an "opened" entry can
            // appear without a "created" entry when only this flag is set.
            if (IsLaunchExportedReport)
                yield return String.Format("{0} file is opened", sDstFormat);

            if (IsIncludePrint)
                yield return "Report is printed";

            // IsIncludeAutoLogIn, PollingFolder, FileFilter and IsIncludeSubFolders never add an
            // entry, so these settings are not shown in the list.
            if (IsIncludeExit)
                yield return "NormeRex Analysis window is closed";
        }

    }
}
