namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using NormeRex.CommandLine.Desktop;
    using NormeRex.Desktop.Analysis.ViewModels;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Packages;
    using Xunit;
    using static NormeRex.Tests.AnswerFakes;

    /// <summary>
    /// The jobs the Analysis main window's ribbon and backstage start: the Automation page's switch
    /// and launch parameters, on the program's own gateway storing them in the opened protocol.
    /// </summary>
    public class AnalysisRibbonTests
    {
        [Fact]
        public void AutomationCommandsSwitchedOffAndOnAreKeptInTheProtocol()
        {
            var folder = Path.Combine(Path.GetTempPath(), "qca028-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var container = Container(Path.Combine(folder, "assay.xml"));
                var panel = new AutoCommandsViewModel(container);
                Assert.False(panel.IsEnabled);

                panel.IsEnabled = true;
                panel.AnalysisLaunchParameters = new AnalysisLaunchParameters { RawDataFilePath = "run1.csv", Calculate = true };
                Assert.True(new AutoCommandsViewModel(container).IsEnabled);

                panel.IsEnabled = false;
                var reopened = new AutoCommandsViewModel(container);
                Assert.False(reopened.IsEnabled);
                Assert.Equal("run1.csv", reopened.AnalysisLaunchParameters.RawDataFilePath);

                reopened.IsEnabled = true;
                var stored = new AutoCommandsViewModel(container);
                Assert.True(stored.IsEnabled);
                Assert.Equal("run1.csv", stored.AnalysisLaunchParameters.RawDataFilePath);
                Assert.True(stored.AnalysisLaunchParameters.Calculate);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The container as the program's launcher registers the gateway: on the opened protocol and the launch parser.
        /// </summary>
        private static IDependencyContainer Container(string assayXmlFilePath)
        {
            var protocol = Fake<IAssayPackageProtocol>(("get_AssayXmlFilePath", _ => assayXmlFilePath));
            var package = Fake<IAssayPackageContent>(("get_IsOpenedAsProtocol", _ => true), ("get_Protocol", _ => protocol));
            var gatewayType = typeof(AutoCommandsViewModel).Assembly.GetType("ImportWizard.AutoCommandsGateway", true);
            var container = new DependencyContainer();
            container.RegisterInstance(typeof(IAutoCommandsGateway), Activator.CreateInstance(gatewayType, package, new AnalysisArgumentsOperations()));
            container.RegisterInstance<IAssayPackageContent>(package);
            return container;
        }
    }
}
