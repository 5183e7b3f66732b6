namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Licensing;
    using Xunit;
    using static NormeRex.Tests.AnswerFakes;

    /// <summary>
    /// Jobs of the Analysis program on its container and the data hub made as the command-line test makes them
    /// (AnalysisQualityPrintTweaksTests' protocol and calculation): the one QC gateway behind both its interfaces (the curve
    /// saved to the library is read back in XYTransformsTests). The print and the export on calculation go through
    /// the security client, and the start tab through the window's view model, which name WPF types and are not run here.
    /// </summary>
    public class AnalysisProgramJobsTests : IDisposable
    {
        private readonly AnalysisQualityPrintTweaksTests protocols = new AnalysisQualityPrintTweaksTests();

        public void Dispose()
        {
            protocols.Dispose();
        }

        [Fact]
        public void AQcSettingSavedThroughTheGatewayIsHeardByTheReadOnlyGatewaysListeners()
        {
            using (var container = protocols.OpenProtocol(new string[0], Fake<ILicenseFeatures>(), out var package, out _))
            {
                var heard = new List<QualityControl>();
                // As the ribbon's QC buttons and the QC reporter listen to the protocol's QC settings.
                container.Resolve<IReadOnlyQCGateway>().Subscribe(Fake<NormeRex.PlugIns.IObserver<QualityControl>>(("OnChanged", a => { heard.Add((QualityControl)a[0]); return null; })));

                protocols.StoreQcSettings(container);

                Assert.Equal("First well", Assert.Single(heard).Observations.Single().Name);
                package.Dispose();
            }
        }
    }
}
