namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Xml.Linq;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Logging;
    using static NormeRex.Tests.AnswerFakes;
    using static NormeRex.Tests.MatrixTransformRun;

    /// <summary>
    /// Runs one of AssayPlugIns' analysis plug-ins as the Analysis program does: AnalysisPlugInProxy creates it by assembly
    /// and class name through the plug-in factory, gives it the protocol and the run details file (written in the folder
    /// given), builds the report and logs the plug-in's advice (the errors logged go to the list given).
    /// </summary>
    internal static class PlugInProxyRunner
    {
        internal static XDocument Run(string folder, List<string> loggedErrors, string className, string assayXml, string runDetailsXml, out bool built, bool logAdvice = false)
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
            Invoke(proxy, "InitializePlugIn", "AssayPlugIns", className);
            Invoke(proxy, "ConfigureAssay", assayXml, runDetailsPath, new Dictionary<string, string>());
            built = (bool)Invoke(proxy, "BuildReport", reportPath);
            if (!built || logAdvice)
                Invoke(proxy, "LogAdvice");
            return File.Exists(reportPath) ? XDocument.Load(reportPath) : null;
        }
    }
}
