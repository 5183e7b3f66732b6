namespace NormeRex.Tests
{
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using NormeRex.Data;
    using NormeRex.Data.Layout;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.DataImport;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.Notifications;
    using NormeRex.Desktop.Security;
    using NormeRex.PlugIns.DataImport;
    using NormeRex.PlugIns.Interfaces;
    using NormeRex.PlugIns.Notifications;
    using Xunit;

    /// <summary>
    /// The signatures imported with certified measurement files (SignatureImporter, the container's
    /// ISignatureImporter) and the popups of NormeRexDesktopContainer (its IPopupControllerFactory, which the splash screen and the Analysis
    /// program's busy window show through): one controller owns one popup, made when first shown.
    /// </summary>
    public class SharedDesktopContainerTests
    {
        private class Popup : IPopup
        {
            public int Showings;
            public int CloseRequests;

            public event PopupEventHandler Shown;
            public event PopupEventHandler Closed;

            public void Show()
            {
                Showings++;
            }

            public void Tell() => Shown?.Invoke(this);

            public void RequestClose()
            {
                CloseRequests++;
                Closed?.Invoke(this);
            }

            public Task RequestCloseAsync()
            {
                RequestClose();
                return Task.CompletedTask;
            }
        }

        [Fact]
        public void APopupIsMadeOnceShownUntilItSaysSoAndClosedOnceAShowing()
        {
            int made = 0;
            var controller = new PopupControllerFactory().Create(() => { made++; return new Popup(); });

            Task showing = controller.Show();
            Assert.False(showing.IsCompleted);
            Assert.Same(showing, controller.Show());
            controller.Popup.Tell();
            Assert.True(showing.IsCompleted);

            controller.Close();
            controller.Close();
            Assert.Equal(1, controller.Popup.CloseRequests);

            controller.Show();
            controller.Dispose();
            Assert.Equal(1, made);
            Assert.Equal(2, controller.Popup.Showings);
            Assert.Equal(2, controller.Popup.CloseRequests);
        }

        private class Certificates : ICertificateValidator
        {
            public string ValidateFile(string dataFilePath) => null;
            public string ValidateFile(string dataFilePath, string certificateFilePath) => null;
            public string[] ValidateFiles(System.Collections.Generic.IEnumerable<string> dataFilePaths) => new string[0];
            public string GetCertificateFilePath(string dataFilePath) => dataFilePath + ".cert";

            public MetaDataData[] GetCertificateMetaData(string filePath) =>
                new[] { new MetaDataData { LongName = "Signed " + Path.GetFileName(filePath), ShortName = "Sig" } };
        }

        private class Security : IAuthorizedOperations
        {
            public bool IsEnabled { get; set; }
            public bool Allowed { get; set; }

            public bool CanPerformOperation(Operation operation, bool addToAuditTrail = false, bool showNotifications = false) =>
                Allowed && operation == Operations.ImportMeasurementRequiresCertification;

            public void AddAuditTrailEntryOperation(string type, string description) { }
            public void AddAuditTrailEntryOperation(Operation op) { }
            public void AddAuditTrailEntryOperation(Operation op, string description) { }
        }

        private class Assay : IAssayConfiguration
        {
            public LayoutDetails.BaseLayout Layout => null;
            public SupportedMeasurements SupportedMeasurements { get; } = new SupportedMeasurements(new Matrix[0], 12, 8);
        }

        [Fact]
        public void SignaturesOfSeveralFilesAreNamedByPlateOnlyWhenCertificationIsRequired()
        {
            var disk = new DiskFileSystem(new Log());
            var source = new ImportSource(new[] { disk.GetFile(Path.Combine(Path.GetTempPath(), "a.csv")), disk.GetFile(Path.Combine(Path.GetTempPath(), "b.csv")) });
            var security = new Security { IsEnabled = true, Allowed = true };

            MetaDataData[] signatures = new SignatureImporter(new Certificates(), security, new Assay()).Import(source);

            Assert.Equal(new[] { "Plate 0 Signed a.csv", "Plate 1 Signed b.csv" }, signatures.Select(s => s.LongName));
            Assert.Equal("Plate 1 Sig", signatures[1].ShortName);

            security.Allowed = false;
            Assert.Empty(new SignatureImporter(new Certificates(), security, new Assay()).Import(source));
        }
    }
}
