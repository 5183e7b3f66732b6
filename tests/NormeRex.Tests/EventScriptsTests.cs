namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;
    using NormeRex.Data;
    using NormeRex.Data.Roslyn;
    using NormeRex.Desktop.Logging;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Interfaces;
    using NormeRex.PlugIns.Logging;
    using NormeRex.PlugIns.Scripts;
    using NormeRex.Scripting;
    using NormeRex.Scripting.Validation;
    using Xunit;
    using Script = NormeRex.Data.Xml.Script.Script;

    /// <summary>
    /// Protocol scripts through the scripting host: compiled with Roslyn against the default references and
    /// imports, run against the script's globals, compile errors reported as the script editor shows them.
    /// The host runs a script against the report script's output object, made as the report script runner makes its host.
    /// </summary>
    public class EventScriptsTests
    {
        [Fact]
        public void ProtocolScriptRunsThroughTheScriptingHost()
        {
            var script = ("<Script xmlns:b=\"http://schemas.example/ScriptBase\">" +
                          "<b:Namespaces><b:Namespace Name=\"System.Globalization\" /></b:Namespaces>" +
                          "<b:Code>WriteTextElement(EventType.PreExit + \" \" + new[] { 1, 2, 3 }.Sum().ToString(CultureInfo.InvariantCulture), 1);</b:Code>" +
                          "</Script>").DeserializeString<Script>();
            var host = CreateHost();
            var output = new ReportOut(null);

            host.UpdateAssemblies(script.Assemblies, script.Namespaces);
            var result = host.Execute(script.Code, output);

            Assert.True(result.Executed);
            Assert.True(result.Success, result.Exception?.ToString());
            Assert.Same(output, result.Globals);
            Assert.Equal(new[] { "<Text Id=\"Text0\" exr:RowSpacingBefore=\"1\" exr:RowSpacingAfter=\"0\">PreExit 6</Text>" }, output.OutStrings);
        }

        [Fact]
        public void ScriptThatDoesNotCompileIsReportedNotRun()
        {
            var host = CreateHost();
            var output = new ReportOut(null);
            host.UpdateAssemblies();

            var result = host.Execute("WriteTextElement(\"a\");\nWriteTextElemnt(\"b\");", output);

            Assert.True(result.Executed);
            Assert.False(result.Success);
            Assert.True(result.HasCompilationErrors);
            Assert.Contains("WriteTextElemnt", result.Exception.Message);
            Assert.Empty(output.OutStrings);
        }

        [Fact]
        public void IsolatedScriptWritesToTheCallersObjectAndItsExceptionComesBack()
        {
            var host = CreateHost();
            host.ExecuteIsolated = true;
            var output = new ReportOut(null);
            host.UpdateAssemblies();

            var result = host.Execute("WriteTextElement(\"written\");\nthrow new InvalidOperationException(\"no plate\");", output);

            Assert.True(result.Executed);
            Assert.False(result.HasCompilationErrors);
            Assert.Equal("no plate", result.Exception.Message);
            Assert.Null(result.Globals);
            Assert.Equal(new[] { "<Text Id=\"Text0\" exr:RowSpacingBefore=\"0\" exr:RowSpacingAfter=\"0\">written</Text>" }, output.OutStrings);
        }

        [Fact]
        public void ScriptEditorGetsTheCompileErrorsOfAnEventScript()
        {
            var container = new DependencyContainer();
            container.RegisterInstance<IScriptFolderData>(new ScriptFolder());
            container.RegisterInstance(CreateHost());

            using (var validator = new CodeValidator(container))
            {
                validator.UpdateAssemblies();

                Assert.True(validator.GetIsCodeValid("Ui.ToString(); Out.LogError(new Exception(\"x\"));", EventType.PreExit));
                var errors = validator.GetCompilationErrors("var n = In.Protocol;\nIn.Nothing();", EventType.PreExit).ToArray();

                var error = Assert.Single(errors);
                Assert.Equal(2, error.Line);
                Assert.Equal(3, error.Column);
                Assert.Contains("'Nothing'", error.Message);
                Assert.False(validator.GetIsCodeValid("In.Nothing();", EventType.PreExit));
                // A script of the import event compiles against the import model, which has no In
                Assert.False(validator.GetIsCodeValid("var n = In.Protocol;", EventType.ImportMeasurements));
            }
        }

        [Fact]
        public void TextInsertedBeforeAReportItemGoesRightBeforeItPastItemsWithoutAnId()
        {
            var report = new NormeRex.Scripting.Events.EventModels.ReportEventModel();
            report.XmlDefaultNamespace = ModelSerializer.SerializeToString(new NormeRex.Data.Xml.Report
            {
                Items = new NormeRex.Data.Xml.BaseReportElement[] { new NormeRex.Data.Xml.PageBreak(), new NormeRex.Data.Xml.ReportText { Id = "A" }, new NormeRex.Data.Xml.ReportText { Id = "B" } },
            });

            report.InsertTextBefore("Note", "b", "N");

            Assert.Equal(new[] { null, "A", "N", "B" }, report.Report.Items.Select(i => (i as NormeRex.Data.Xml.BaseReportElementWithId)?.Id));
        }

        /// <summary>
        /// A tab marked changed after an edit raises StateChanged with its changes already shown, so a listener
        /// requerying its commands reads them.
        /// </summary>
        [Fact]
        public void TabStateChangedListenerReadsTheNewChangesState()
        {
            var tab = new EditedTab(new DependencyContainer());
            var seen = new List<bool>();
            tab.StateChanged += (sender, e) => seen.Add(tab.HasChanges);

            tab.Edit();

            Assert.Equal(new[] { true }, seen);
        }

        /// <summary>
        /// The event script editor as the Analysis main window places it (MainWindow.xaml gives it the analysis view
        /// model's ScriptingModel): its assemblies tab is given the assemblies view model the scripting view model holds,
        /// which the tab's code casts its DataContext to, past the XML tab item; each tab item is given a tab the tab
        /// switch saves. WPF's controls do not load here, nor can the scripting view model be made (its constructor asks
        /// the security client), so the bindings are followed on the view models' types as the library declares them.
        /// </summary>
        [Fact]
        public void TheEventScriptEditorsTabsAreGivenTheViewModelsTheirCodeCasts()
        {
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            const string ViewModels = "NormeRex.Scripting.Ui.ViewModels.";
            var mainWindow = XDocument.Load(Path.Combine(LibraryResourcesTests.RepositoryRoot(), "src", "ImportWizard", "MainWindow.xaml"));
            var analysisViewModel = LibraryResourcesTests.LibraryModule.Value.GetType("ImportWizard.AnalysisViewModel");
            var scriptingModel = PropertyType(analysisViewModel, BindingPath(mainWindow.Descendants().Single(e => e.Name.LocalName == "EventScriptingControl")));
            Assert.Equal(ViewModels + "EventScriptingViewModel", scriptingModel.FullName);

            var editor = XDocument.Load(Path.Combine(LibraryResourcesTests.RepositoryRoot(), "src", "NormeRex", "Scripting", "Ui", "EventScriptingControl.xaml"));
            var assembliesTab = editor.Descendants().Single(e => (string)e.Attribute(x + "Name") == "AssembliesTab");
            Assert.Contains("AncestorType={x:Type local:EventScriptingControl}", (string)assembliesTab.Attribute("DataContext"));
            var path = BindingPath(assembliesTab);
            Assert.StartsWith("DataContext.", path);
            Assert.Equal(ViewModels + "AssembliesTabViewModel", PropertyType(scriptingModel, path.Substring("DataContext.".Length)).FullName);

            var tabs = editor.Descendants().Where(e => e.Name.LocalName == "TabItemExt").Select(e => PropertyType(scriptingModel, BindingPath(e))).ToArray();
            Assert.Equal(new[] { ViewModels + "CodeTabViewModel", ViewModels + "XmlTabViewModel" }, tabs.Select(t => t.FullName));
            Assert.All(tabs, tab => Assert.Contains(ViewModels + "AssemblyItemViewModel", Interfaces(tab)));
        }

        private static string BindingPath(XElement element)
        {
            return Regex.Match((string)element.Attribute("DataContext"), @"^\{Binding ([\w.]+)").Groups[1].Value;
        }

        /// <summary>
        /// The type a property path ends at, read with Cecil: these view models name WPF types and do not load under Mono.
        /// </summary>
        private static Mono.Cecil.TypeDefinition PropertyType(Mono.Cecil.TypeDefinition type, string path) =>
            path.Split('.').Aggregate(type, (owner, name) => ViewBindingsTests.Resolve(ViewBindingsTests.PublicProperty(owner, name).PropertyType));

        /// <summary>
        /// The interfaces a type and its base types of the library implement.
        /// </summary>
        private static IEnumerable<string> Interfaces(Mono.Cecil.TypeDefinition type) =>
            type.Interfaces.Select(i => i.InterfaceType.FullName).Concat(type.BaseType is Mono.Cecil.TypeDefinition library ? Interfaces(library) : Enumerable.Empty<string>());

        private static ScriptingHost CreateHost()
        {
            ILog log = new Log();
            return new ScriptingHost(new AssemblyLoader(new Locations(Path.GetTempPath()), log), log) { ExecuteIsolated = false };
        }

        private class EditedTab : NormeRex.Scripting.Ui.ViewModels.ScriptTabViewModelBase
        {
            public EditedTab(NormeRex.PlugIns.IDependencyContainer container) : base(container)
            {
            }

            public void Edit() => HasChanges = true;

            public override void ClearContent()
            {
            }

            public override bool TrySaveConfiguration(out string errorMessage)
            {
                errorMessage = null;
                return true;
            }
        }

        private class ScriptFolder : IScriptFolderData
        {
            public string[] ScriptFilePaths => new string[0];
            public string[] GlobalScriptFilePaths => new string[0];
            public string LocalEventScriptsFolder => null;
            public string GlobalEventScriptsFolder => null;
            public string LocalAssembliesFolder => null;
            public string ScriptLogsFile => null;
            public event EventHandler PathsUpdated;
        }

        private class Locations : INormeRexDesktopLocations
        {
            public Locations(string installationFolder)
            {
                InstallationFolder = installationFolder;
            }

            public string CommonAppData => null;
            public string InstallationFolder { get; }
            public string LocalAppData => null;
            public string AssayDataConfigFilePath => null;
            public string ExplorerAppPath => null;
            public string AnalysisAppPath => null;
            public string AnalysisLauncherAppPath => null;
            public string LayoutEditorAppPath => null;
            public string SecurityBackupAppPath => null;
            public string SecurityWizardAppPath => null;
            public string SecuritySummaryAppPath => null;
            public string SecurityManagementAppPath => null;
            public string ProtocolEditorAppPath => null;
            public string ExportMethodsFolderPath => null;
            public string ImportMethodsFolderPath => null;
            public string PrecannedDataFolder => null;
            public string WocFolder => null;
            public string HelpFolder => null;
            public string PluginsFolder => null;
        }
    }
}
