namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.Xml.Linq;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Macro;
    using NormeRex.Macro.Desktop;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Logging;
    using NormeRex.PlugIns.Packages;
    using Xunit;

    /// <summary>
    /// A report as AssayPlugIns' plug-ins write it (a ScatterXY chart, its axes X and Y of type Lin, its series of type
    /// InputPoints), stored by the Analysis program's calculation runner (CalculationRunner.StoreReport): migrated as
    /// the runner's caller migrates it, then given the protocol's report extras by ReportHeaderFooterCustomizer,
    /// which reads the report into the NormeRex.Data model and writes it back.
    /// </summary>
    public class PlugInReportChartTests
    {
        private const string PlugInReport =
            "<Report><Chart Id='Chart1' Type='ScatterXY' Title='Standard Curve' xmlns:exr='http://www.normerex.com/ReportExcelRender' exr:Width='8'>" +
            "<Axis Id='X' Type='Lin' Min='0' Title='Concentration (ng/ml)' /><Axis Id='Y' Type='Log' Title='Abs 450nm' /><FitLine Type='Defined' />" +
            "<Data><Series Name='Standard' Type='InputPoints'><Point X='0' Y='0'/><Point X='2' Y='0.5'/></Series></Data></Chart></Report>";

        [Fact]
        public void APlugInsReportWithAScatterChartKeepsItsChartAndTakesTheProtocolsHeader()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var extrasPath = Path.Combine(folder, "extras.report.xml");
                ModelSerializer.SerializeToFile(new Report { Items = new BaseReportElement[] { new ReportHeader { Text = new[] { "Protocol [[[Protocol]]]" } } } }, extrasPath);
                var reportPath = Path.Combine(folder, "report.xml");
                File.WriteAllText(reportPath, PlugInReport);
#pragma warning disable CS0618
                NormeRex.Data.Persistence.XmlMigrator.MigrateFile(reportPath);
#pragma warning restore CS0618

                var protocol = Fake<IAssayPackageProtocol>(("get_ReportExtrasPath", _ => extrasPath));
                var package = Fake<IAssayPackageContent>(("get_Protocol", _ => protocol));
                var errors = new List<string>();
                var log = Fake<ILog>(("Error", a => { errors.Add(a[0] + " " + a[1]); return null; }));
                var customizer = Activator.CreateInstance(typeof(ModelSerializer).Assembly.GetType("ImportWizard.ReportHeaderFooterCustomizer", true), package, new ProtocolMacros(), log);
                customizer.GetType().GetMethod("Customize").Invoke(customizer, new object[] { reportPath });

                Assert.True(errors.Count == 0, string.Join(Environment.NewLine, errors));
                var report = XDocument.Load(reportPath).Root;
                var chart = report.Elements().Single(e => e.Name.LocalName == "Chart");
                Assert.Equal("ScatterXY", chart.Attribute("Type").Value);
                Assert.Equal(new[] { "X Lin", "Y Log" }, chart.Elements().Where(e => e.Name.LocalName == "Axis").Select(a => a.Attribute("Id").Value + " " + a.Attribute("Type").Value));
                Assert.Equal("InputPoints", chart.Descendants().Single(e => e.Name.LocalName == "Series").Attribute("Type").Value);
                Assert.Equal("Protocol Elisa", report.Elements().Single(e => e.Name.LocalName == "Header").Value);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        private class ProtocolMacros : IRootMacroSource
        {
            public IMacroBundle GetMacros(MacroContext context) => new FixedMacroBundle(context.Style, new FixedMacro("Protocol", "Protocol", "Elisa"));
        }

        private static T Fake<T>(params (string Method, Func<object[], object> Answer)[] answers)
        {
            return (T)new FakeProxy(typeof(T), answers.ToDictionary(a => a.Method, a => a.Answer)).GetTransparentProxy();
        }

        private class FakeProxy : RealProxy
        {
            private readonly Dictionary<string, Func<object[], object>> answers;

            public FakeProxy(Type type, Dictionary<string, Func<object[], object>> answers) : base(type)
            {
                this.answers = answers;
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var method = (MethodInfo)call.MethodBase;
                var args = call.Args.ToArray();
                var result = answers.TryGetValue(method.Name, out var answer)
                    ? answer(args)
                    : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
        }
    }
}
