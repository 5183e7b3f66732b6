namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.Text;
    using log4net;
    using log4net.Appender;
    using NormeRex.Common;
    using NormeRex.Data;
    using NormeRex.ContextSensitiveHelper;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.Reporting;
    using NormeRex.Desktop.Shared;
    using NormeRex.PlugIns.Packages;
    using NormeRex.ReportXmlConversion;
    using Xunit;

    /// <summary>
    /// A results report exported to PDF as the desktop's Reporting exports it for the programs (its parameters for a protocol
    /// naming no PDF engine: the converter's own choice, on the program's converter), and the context help's file set as
    /// each program's container is built at its start.
    /// </summary>
    [Collection("log4net")]
    public class PdfExportAndHelpTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "NormeRexPdfExport" + Guid.NewGuid().ToString("N"))).FullName;

        public PdfExportAndHelpTests()
        {
            var repository = LogManager.GetRepository(typeof(Log).Assembly);
            if (!repository.Configured)
                log4net.Config.BasicConfigurator.Configure(repository, new MemoryAppender());
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ReportExportedToPdfAsTheProgramsExportItHoldsTheReportsText()
        {
            var report = Path.Combine(folder, "report.xml");
            File.WriteAllText(report,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
                "<Report xmlns=\"http://www.normerex.com/ReportSchema\" FontName=\"Arial\">\n" +
                "  <Text Id=\"Title\">Potency results</Text>\n" +
                "  <GroupTable Id=\"Results\" AutoFitColumns=\"true\">\n" +
                "    <Header DisplayHeaderRow=\"true\"><Col>Sample</Col><Col>Potency</Col></Header>\n" +
                "    <Row><Col>S1</Col><Col>1.25</Col></Row>\n" +
                "    <Row><Col>S2</Col><Col>0.875</Col></Row>\n" +
                "  </GroupTable>\n" +
                "</Report>\n", Encoding.UTF8);
            var output = Path.Combine(folder, "report.pdf");

            using (var container = new NormeRexDesktopContainer())
            {
                // Reporting's own parameters for the export (its security client, which it takes first, names WPF's Window
                // and does not load under Mono: the steps of ConvertXmlReport are taken here on the program's converter).
                var reporting = FormatterServices.GetUninitializedObject(typeof(Reporting));
                var protocol = (IAssayPackageProtocol)new StandIn(typeof(IAssayPackageProtocol)).GetTransparentProxy();
                var create = typeof(Reporting).GetMethod("CreateReportConversionParameters", BindingFlags.Instance | BindingFlags.NonPublic);
                var arguments = create.GetParameters().Select(p => p.DefaultValue).ToArray();
                arguments[0] = protocol;
                arguments[1] = report;
                arguments[2] = FileSaveFormat.Pdf;
                arguments[3] = output;
                var parameters = (ReportConversionParameters)create.Invoke(reporting, arguments);
                Assert.Equal(ConverterEngineType.Default, parameters.EngineType);

                container.Resolve<IXmlReportConverter>().Convert(ModelSerializer.DeserializeFile<Report>(report), parameters);
            }

            var text = ReportExport2Tests.PdfText(output);
            Assert.Contains("Potency results", text);
            Assert.Contains("Sample", text);
            Assert.Contains("0.875", text);
        }

        [Fact]
        public void ProgramsContainerSetsTheInstallationFoldersHelpFile()
        {
            HelpContext.Instance.InjectContext(HelpContext.FromFile(null));

            using (new NormeRexDesktopContainer())
            {
                Assert.Equal(Path.Combine(NormeRexDesktopVariables.InstallationFolder, "Help", "NormeRex Desktop User's Guide.chm"), HelpContext.Instance.HelpFilePath);
            }
        }

        /// <summary>Answers every call with the default value of its type (a protocol with no assay XML and no template).</summary>
        private sealed class StandIn : RealProxy
        {
            public StandIn(Type type) : base(type)
            {
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var type = ((MethodInfo)call.MethodBase).ReturnType;
                var result = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
                return new ReturnMessage(result, call.Args, call.ArgCount, call.LogicalCallContext, call);
            }
        }
    }
}
