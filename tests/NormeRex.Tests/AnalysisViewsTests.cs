namespace NormeRex.Tests
{
    using System;
    using System.Collections.ObjectModel;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Analysis.ViewModels;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Packages;
    using Xunit;

    /// <summary>
    /// The logic beneath the Analysis program's views: the automation commands panel, the protocol
    /// overview editor and the resource references lists.
    /// </summary>
    public class AnalysisViewsTests
    {
        [Fact]
        public void DisablingTheAutomationCommandsKeepsThemToBeRestoredOnReenabling()
        {
            var stored = new AnalysisLaunchParameters { RawDataFilePath = @"C:\data\run1.csv" };
            var gateway = new AutoCommandsStore { Current = stored, Raw = new[] { "/import-raw:run1.csv" } };
            var viewModel = new AutoCommandsViewModel(Container(gateway));

            Assert.True(viewModel.IsEnabled);
            Assert.Same(stored, viewModel.AnalysisLaunchParameters);

            viewModel.IsEnabled = false;
            Assert.Same(stored, gateway.Backup);
            Assert.False(gateway.Current.IsRawDataImportSet);

            viewModel.IsEnabled = true;
            Assert.Same(stored, gateway.Current);
            Assert.False(gateway.Backup.IsRawDataImportSet);
        }

        [Fact]
        public void ParametersEditedWhileTheEditorReportsAnErrorAreNotStored()
        {
            var stored = new AnalysisLaunchParameters { RawDataFilePath = "run1.csv" };
            var gateway = new AutoCommandsStore { Current = stored, Raw = new[] { "/import-raw:run1.csv" } };
            var viewModel = new AutoCommandsViewModel(Container(gateway));

            viewModel.AnalysisLaunchParametersEditorError = "The raw data file is not valid.";
            viewModel.AnalysisLaunchParameters = new AnalysisLaunchParameters { RawDataFilePath = "?" };
            viewModel.IsEnabled = false;

            Assert.Same(stored, gateway.Current);
            Assert.Null(gateway.Backup);
        }

        [Fact]
        public void AProtocolNameLeftEmptyIsReported()
        {
            var viewModel = new EditOverviewViewModel { Name = "ELISA" };
            Assert.False(viewModel.HasValidationMessage);

            viewModel.Name = string.Empty;

            Assert.True(viewModel.HasValidationMessage);
            Assert.Equal("The protocol name cannot be empty.", viewModel.ValidationMessage);
        }

        [Fact]
        public void AReferenceGivenALinkIsToldToTheReferencesList()
        {
            var reference = new ResourceReferencesReference { Text = "Kit insert" };
            var list = new ResourceReferencesCollectionViewModel("This Assay", new ObservableCollection<ResourceReferencesReference> { reference }, false);
            string changed = null;
            list.ResourcesHasLinksValueUpdated += (sender, value) => changed = (string)value;
            Assert.False(list.IsResourcesHasLinks);

            reference.Link = "http://example.org/insert.pdf";

            Assert.Equal("Link", changed);
            Assert.True(list.IsResourcesHasLinks);
        }

        private static IDependencyContainer Container(IAutoCommandsGateway gateway)
        {
            var container = new DependencyContainer();
            container.RegisterInstance<IAutoCommandsGateway>(gateway);
            container.RegisterInstance<IAssayPackageContent>(new OpenedProtocol());
            return container;
        }

        private sealed class AutoCommandsStore : IAutoCommandsGateway
        {
            public AnalysisLaunchParameters Current { get; set; }

            public AnalysisLaunchParameters Backup { get; set; }

            public string[] Raw { get; set; } = new string[0];

            public string[] GetRaw() => Raw;

            public AnalysisLaunchParameters Get() => Current;

            public AnalysisLaunchParameters GetBackup() => Backup;

            public void Set(AnalysisLaunchParameters parameters) => Current = parameters;

            public void SetBackup(AnalysisLaunchParameters parameters) => Backup = parameters;
        }

        private sealed class OpenedProtocol : IAssayPackageContent
        {
            public bool IsOpenedAsProtocol => true;

            public IAssayPackageProtocol Protocol => null;

            public string OriginalProtocolPath => null;

            public IAssayPackageResults Results => null;

            public string OriginalResultsPath => null;

            public IDisposable Subscribe(NormeRex.PlugIns.IObserver<IAssayPackageProtocol> observer) => null;

            public void Dispose()
            {
            }
        }
    }
}
