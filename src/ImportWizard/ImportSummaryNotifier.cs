/*
 * Reports a finished import to the user in three steps that HandleImportSummary runs in order.
 * First a popup names the target and source file. Then, for known target types only, a Saam
 * notification appears whose link opens the file in Explorer. Last, warnings appear when imported
 * measurements have missing or excess field matrices. Both services are required at construction,
 * and the notifier keeps no other state, so one instance can report any number of summaries.
 */
using NormeRex;
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Xml;
using NormeRex.Desktop.DataImport;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Saam;
using System;
using System.Diagnostics;


namespace ImportWizard
{
    internal class ImportSummaryNotifier
    {
        private readonly INotificationService _popupNotificationService;
        private readonly ISaamProvider _saamProvider;

        public ImportSummaryNotifier(INotificationService popupNotificationService, ISaamProvider saamProvider)
        {
            INotificationService checkedPopupNotificationService = popupNotificationService;
            if (popupNotificationService == null)
            {
                throw new ArgumentNullException(nameof(popupNotificationService));

            };
            _popupNotificationService = checkedPopupNotificationService;
            _saamProvider = saamProvider ?? throw new ArgumentNullException(nameof(saamProvider));
        }

        private INotificationService PopupNotificationService => _popupNotificationService;

        private ISaamProvider SaamProvider => _saamProvider;

        /// <summary>
        /// The popup is shown for every summary, the Saam notification only for mapped target
        /// types, and the field data check only for measurements targets.
        /// </summary>
        public void HandleImportSummary(IImportSummary summary)
        {
            ShowImportPopup(summary);
            ShowImportNotification(summary);
            CheckFieldData(summary);
        }

        private void ShowImportPopup(IImportSummary summary)
        {
            string fileName = summary.SourceFile.Name;
            // Only the Cells method adds a suffix: run.csv imported by Cells gives "run.csv
            // (cells)", while any other method gives just "run.csv".
            string methodSuffix = ((summary.Method != ImportMethod.Cells) ? "" : " (cells)");
            string sourceDescription = fileName + methodSuffix;
            string message = summary.Target.ImportTargetName + " imported from " + sourceDescription + ".";
            PopupNotificationService.Show(message, "Import", NotificationType.Information, NotificationOptionsHolder.DefaultNotificationOptions);
        }

        private void ShowImportNotification(IImportSummary summary)
        {
            // A null kind means the target type has no Saam notification, so nothing is shown.
            NotificationKind kind = GetNotificationKind(summary);
            if (kind == null)
            {
                return;
            }

            DisplayNotification(kind, BuildNotificationMessage(summary));
        }

        private NotificationKind GetNotificationKind(IImportSummary summary)
        {
            // Seven known types map to their own auto-import notification kind; any other type
            // returns null.
            switch (summary.Target.KnownType)
            {
                case ImportTargetKnownType.ContainerIDs: return KnownNotifications.AutoImportContainerIDs;
                case ImportTargetKnownType.SampleIDs: return KnownNotifications.AutoImportSampleIDs;
                case ImportTargetKnownType.FieldData: return KnownNotifications.AutoImportFieldData;
                case ImportTargetKnownType.Measurements: return KnownNotifications.AutoImportMeasurements;
                case ImportTargetKnownType.Entry: return KnownNotifications.AutoImportParamEntry;
                case ImportTargetKnownType.LayoutOfParameters: return KnownNotifications.AutoImportParamLayout;
                case ImportTargetKnownType.ListOfParameters: return KnownNotifications.AutoImportParamTable;
                default: return null;
            }
        }

        private void DisplayNotification(NotificationKind kind, string message)
        {
            // The kind is removed before it is displayed again, so a later import of the same
            // target type is shown under that kind afresh.
            SaamProvider.Remove(kind);
            // OpenInExplorer is registered as the handler for links in the message; a file-based
            // message carries its source path as the link.
            SaamProvider.Display(kind, SaamMessageType.Information, true, true, message, new[]
            {
                new LinkAction(OpenInExplorer)
            });
        }

        private string BuildNotificationMessage(IImportSummary summary)
        {
            string sourceDescription = DescribeSource(summary);
            // Example: a FieldData target read from data\f.csv gives "Field Data imported from
            // <a>data\f.csv</a>."
            return GetTargetDisplayName(summary) + " imported " + sourceDescription + ".";
        }

        private string DescribeSource(IImportSummary summary)
        {
            // Only measurements targets get the event wording; an event import of any other target
            // type still names its source file.
            bool flag = summary.Method == ImportMethod.Event;
            if (summary.Target.KnownType == ImportTargetKnownType.Measurements && flag)
            {
                return "using ImportMeasurements event";
            }

            return "from " + FormatFileLink(summary.SourceFile);
        }

        private string FormatFileLink(IFile file)
        {
            // Wraps the full path in an anchor, unlike the bare file name used in the popup, so
            // the notification shows it as a link.
            return "<a>" + file.Path + "</a>";
        }

        private string GetTargetDisplayName(IImportSummary summary)
        {
            // Field data targets show a fixed label instead of their import target name.
            if (summary.Target.KnownType != ImportTargetKnownType.FieldData)
            {
                return summary.Target.ImportTargetName;
            }

            return "Field Data";
        }

        private static void OpenInExplorer(string path)
        {
            string text = path;
            // A null or empty path opens nothing.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            // The path is quoted so that spaces stay within one argument; /select opens the
            // containing folder with the file selected.
            Process.Start("explorer.exe", "/e, /select, \"" + text + "\"");
        }

        private void CheckFieldData(IImportSummary summary)
        {
            // Field matrix checks apply only to measurements targets; any other comparison result shows
            // no warning.
            if (summary.Target.DataType != DataType.Measurements)
            {
                return;
            }

            // Compares the measurements the target supports against the imported ones.
            switch (summary.Target.Measurements.Compare(summary.Measurements).Type)
            {
                case MeasurementsComparisonResultType.MissingFieldData:
                    ShowMissingFieldData();
                    break;
                case MeasurementsComparisonResultType.ExcessFieldData:
                    ShowExcessFieldData();
                    break;
            }
        }

        private void ShowMissingFieldData()
        {
            // Shown as a warning, unlike the informational import notifications.
            SaamProvider.Display(KnownNotifications.ImportMissingFieldData, SaamMessageType.Warning, true, true, "The imported measurements data does not contain Field matrices.");
        }

        private void ShowExcessFieldData()
        {
            SaamProvider.Display(KnownNotifications.ImportExcessFieldData, SaamMessageType.Warning, true, true, "The imported measurements data contains Field matrices that were ignored.");
        }
    }
}
