namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.Text;
    using System.Xml.Linq;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Logging;
    using Xunit;

    /// <summary>
    /// 001's analysis plug-ins on the fit plug-in base that came in after AssayFitPlugInsTests' (issue 17, par001), run as
    /// the Analysis program runs them: 028's AnalysisPlugInProxy creates the plug-in by its class name, gives it the
    /// protocol (with the plug-in's settings) and the run details file, and builds the report.
    /// </summary>
    public class AssayFitPlugIns2Tests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "AssayFitPlugIns2Tests_" + Guid.NewGuid().ToString("N"));
        private readonly List<string> loggedErrors = new List<string>();

        public AssayFitPlugIns2Tests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static double Signal(double conc)
        {
            return 100 + 29900 / (1 + Math.Pow(50 / conc, 1.2));
        }

        /// <summary>
        /// A slide of 16 arrays (blocks 1..16: the layout's Standard1..8 and Unknown1..8), each with IL6 spotted four
        /// times; the standards are a threefold series from the protein's top concentration (1000).
        /// </summary>
        private string ScannerFile(Func<int, double> concOfBlock, int blocks = 16)
        {
            var text = new StringBuilder("ATF\t1.0\n\"Block\"\t\"Column\"\t\"Row\"\t\"F532 Median - B532\"\n");
            for (int block = 1; block <= blocks; block++)
                for (int row = 1; row <= 2; row++)
                    for (int column = 1; column <= 2; column++)
                        text.AppendFormat(CultureInfo.InvariantCulture, "{0}\t{1}\t{2}\t{3:R}\n", block, column, row, Signal(concOfBlock(block)) * (1 + 0.01 * (row - column)));
            var path = Path.Combine(folder, "slide.txt");
            File.WriteAllText(path, text.ToString().TrimEnd('\n'));
            return path;
        }

        private string MultiplexRun(string uploadedPath)
        {
            var layout = string.Join(",", Enumerable.Range(1, 8).Select(g => "2," + g).Concat(Enumerable.Range(1, 8).Select(g => "5," + g)));
            var readings = string.Join("\n", Enumerable.Range(0, 4).Select(_ => "0 0 0 0"));
            return RunDetailsXml(readings, layout, "").Replace("<Contents>", $"<Contents UploadedFilePath='{uploadedPath}'>");
        }

        private static string MultiplexAssay()
        {
            var settings = "<Multiplex xmlns='http://www.normerex/plugins'>"
                + "<BlockLayout Width='4' Height='4'>" + string.Join(",", Enumerable.Range(1, 16).Select(b => "Block " + b)) + "</BlockLayout>"
                + "<ArrayLayout Width='2' Height='2'>IL6,IL6,IL6,IL6</ArrayLayout>"
                + "<Proteins><Protein Name='IL6' Conc='1000' /></Proteins></Multiplex>";
            return AssayXml(4, 4, "Multiplex").Replace("<PlugIn Type='Multiplex' />", "<PlugIn Type='Multiplex'>" + settings + "</PlugIn>");
        }

        [Fact]
        public void MultiplexFitsEachAnalytesStandardSpotsAndReadsTheUnknownArraysConcentrations()
        {
            var unknowns = new[] { 500.0, 200, 100, 50, 20, 10, 5, 2 };
            var path = ScannerFile(block => block <= 8 ? 1000 / Math.Pow(3, block - 1) : unknowns[block - 9]);

            var report = RunPlugIn("AssayPlugIns.Multiplex", MultiplexAssay(), MultiplexRun(path), out bool built);

            // A chart, the fit's parameters and data, and the group table of the unknown arrays (type 5): each array's
            // four spots, their concentrations backed out of the 5PL fit of the standards, and the spots' SD.
            Assert.True(built);
            Assert.Equal(new[] { "Chart", "GroupTable", "GroupTable", "GroupTable" }, report.Root.Elements().Select(e => e.Name.LocalName));
            Assert.Equal("IL6", (string)report.Root.Element("Chart").Attribute("Title"));
            var rows = report.Root.Elements("GroupTable").Single(t => (string)t.Attribute("Id") == "GroupTable").Elements("Row").ToList();
            Assert.Equal(Enumerable.Range(1, 8).Select(g => "Unknown" + g), rows.Select(r => r.Elements("Col").ElementAt(1).Value));
            for (int i = 0; i < 8; i++)
            {
                var cols = rows[i].Elements("Col").ToList();
                Assert.Equal(4, cols[4].Elements("Rep").Count());
                Assert.InRange(double.Parse(cols[5].Value, CultureInfo.InvariantCulture), unknowns[i] * 0.98, unknowns[i] * 1.02);
                Assert.True(double.Parse(cols[6].Value, CultureInfo.InvariantCulture) > 0);
            }
        }

        [Fact]
        public void MultiplexAdvisesAndBuildsNoReportWhenTheSlideHasFewerBlocksThanTheLayout()
        {
            var path = ScannerFile(block => 100, blocks: 15);

            var report = RunPlugIn("AssayPlugIns.Multiplex", MultiplexAssay(), MultiplexRun(path), out bool built, logAdvice: true);

            Assert.False(built);
            Assert.Null(report);
            Assert.Contains(loggedErrors, e => e.Contains("Imported data does not match layout and does not contain 16 blocks - it contains 15 blocks"));
        }

        private XDocument RunPlugIn(string className, string assayXml, string runDetailsXml, out bool built, bool logAdvice = false)
        {
            var runDetailsPath = Path.Combine(folder, "run.assayRunDetails.xml");
            File.WriteAllText(runDetailsPath, runDetailsXml);
            var reportPath = Path.Combine(folder, "run.Report.xml");

            var container = new DependencyContainer();
            container.RegisterInstance(Fake<INormeRexDesktopLocations>(("get_PluginsFolder", _ => folder)));
            container.RegisterInstance<IPlugInFactory>(new NormeRex.Factory.PlugInFactory());
            container.RegisterInstance(Fake<ILog>(("Error", args => { loggedErrors.Add((string)args[0]); return null; })));
            container.RegisterInstance(Fake<IAnalysisSaamService>());

            var proxyType = typeof(AssayPlugIns.Analysis.AnalysisPlugInBase).Assembly.GetType("ImportWizard.AnalysisPlugInProxy", true);
            var proxy = Activator.CreateInstance(proxyType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { container }, CultureInfo.InvariantCulture);
            Invoke(proxy, "InitializePlugIn", typeof(AssayPlugIns.Analysis.AnalysisPlugInBase).Assembly.Location, className);
            Invoke(proxy, "ConfigureAssay", assayXml, runDetailsPath, new Dictionary<string, string>());
            built = (bool)Invoke(proxy, "BuildReport", reportPath);
            if (!built || logAdvice)
                Invoke(proxy, "LogAdvice");
            return File.Exists(reportPath) ? XDocument.Load(reportPath) : null;
        }

        private static object Invoke(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        private static string RunDetailsXml(string readings, string layout, string tableData, string transNums = "1")
        {
            return $@"<AssayRunDetails>
  <Assay ArrayTransNums='{transNums}'>
    <UserData>
      <RawData IsGridMode='true' NumPlates='1'><Contents>{readings}</Contents></RawData>
      <Layout IsMultiple='false' Type='Default'><Data>{layout}</Data></Layout>
      {tableData}
    </UserData>
  </Assay>
</AssayRunDetails>";
        }

        /// <summary>
        /// The protocol's layout lists every sample type the plug-ins order their groups by.
        /// </summary>
        private static string AssayXml(int width, int height, string plugIn)
        {
            var ids = Enumerable.Range(0, 20).Select(i => i * 100).Concat(new[] { 6464, 27, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 });
            var names = new Dictionary<int, string> { { 1, "Unused" }, { 2, "Standard" }, { 3, "Blank" }, { 4, "Control" }, { 5, "Unknown" } };
            var types = new StringBuilder();
            foreach (var id in ids)
                types.AppendFormat("<SampleType Id='{0}' Name='{1}' Colour='White' />", id, names.TryGetValue(id, out var name) ? name : "Type" + id);
            return $"<assay><Layouts Width='{width}' Height='{height}'><SampleTypes>{types}</SampleTypes></Layouts><PlugIn Type='{plugIn}' /></assay>";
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
