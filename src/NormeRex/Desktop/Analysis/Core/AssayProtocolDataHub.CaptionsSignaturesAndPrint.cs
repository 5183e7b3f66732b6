using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ImportWizard;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Saam;
using NormeRex.PlugIns.Scripts;
using NormeRex.PlugIns.Signatures;
using Patagames.Pdf.Net;

namespace NormeRex.Desktop.Analysis.Core
{
    /// <summary>
    /// Members the other pieces of the hub call: the
    /// measurements and container captions after run details are applied, the template-opened
    /// notice's suppression, the signature report kept for the next export, and the automatic print.
    /// </summary>
    public sealed partial class AssayProtocolDataHub : MarshalByRefObject, IFlagging, ISections, IMatrixTransformAnalysisOperations, IAssayContent, IMeasurementsOperations, IDisposable
    {
        private readonly Dictionary<string, ISignatureReport> signatureReportsForExport = new Dictionary<string, ISignatureReport>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// After new containers are loaded, the listeners of the measurements are told the number
        /// of containers now measured (with raiseContainerCount false, nothing is raised).
        /// </summary>
        private void UpdateMeasurements(bool raiseContainerCount)
        {
            if (raiseContainerCount)
            {
                RaiseMeasurementsContainerCountChanged(Layout.ContainerCount);
            }
        }

        /// <summary>
        /// The run details keep the container captions as they are read back for the containers now
        /// loaded: the saved IDs resized to the container count, the missing ones named after the
        /// container kind.
        /// </summary>
        private void SetCachedContainerCaptions()
        {
            RunDetails.Assay.UserData.ContainerIDs = GetContainerIDs().Select(id => new AssayRunDetailsAssayUserDataContainer() { Name = id }).ToArray();
        }

        /// <summary>
        /// The template-opened notice is checked against the user's SAAM settings, where the notice
        /// host stores a "do not show again" under the notice's id.
        /// </summary>
        private TemplateOpenedNotice TemplateOpenChecker => new TemplateOpenedNotice(Container);

        private sealed class TemplateOpenedNotice
        {
            private readonly IDependencyContainer container;

            public TemplateOpenedNotice(IDependencyContainer container)
            {
                this.container = container;
            }

            public bool IsSuppressed() =>
                container.Resolve<IPrimitiveStorage>()?.User.MAD.Saam().GetBool(KnownNotifications.ReportTemplateUpdated.Id.ToString(), false) ?? false;
        }

        /// <summary>
        /// Keeps the signature report of a results save under the saved path, so the next export of
        /// that file has it; a later save of the same path replaces it.
        /// </summary>
        private void SaveSignatureReportForNextExportOperation(string savePath, ISignatureReport signatureReport)
        {
            signatureReportsForExport[savePath] = signatureReport;
        }

        /// <summary>
        /// The results of this version keep no H5 store (no part writes or reads one): after a
        /// calculation there are no H5 item names to update.
        /// </summary>
        private void UpdateH5ItemNames()
        {
        }

        /// <summary>
        /// Saves the results signed before a print or an export (the signature taken then asks for the save): the
        /// results file is made writable first when the signature unlocks it; the save is told, or its failure.
        /// </summary>
        public void CalcSaveSignedResultsAndNotify(bool unlockDocument, bool suppressNotifications)
        {
            if (unlockDocument)
            {
                FileStorage.TryMakeWriteable(Package.OriginalResultsPath);
            }

            if (SaveResultsToDefaultPath(suppressNotifications, false, out var savedToPath))
            {
                NotifyResultsSaved(savedToPath, suppressNotifications);
                return;
            }

            NotifyResultsFailedToSave();
        }

        /// <summary>
        /// Prints the latest results' report, converted to PDF as the report view shows it, on the default
        /// printer, with no printer selection; notices are shown unless suppressed.
        /// </summary>
        private void PerformPrintToPrinterOperation(bool suppressNotifications)
        {
            var latest = Package.Results.Latest;
            var description = PrintableDocument.FormatDescription(GetOriginalPackageName(), latest.Version);

            new DocumentPrintHelper(Container, () => new PrintableDocument(description, PdfDocument.Load(Container.Resolve<NormeRex.Desktop.Reporting.Reporting>()
                .ConvertXmlReport(Package.Protocol, latest.ReportFilePath, NormeRex.ReportXmlConversion.FileSaveFormat.Pdf))), null)
                .PrintPdf(!suppressNotifications, false);
        }
    }
}
