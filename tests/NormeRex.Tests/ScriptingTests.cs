namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using NormeRex.CommandLine.Desktop;
    using NormeRex.ContextSensitiveHelper;
    using NormeRex.Desktop.Logging;
    using NormeRex.Macro;
    using NormeRex.Macro.Desktop;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Logging;
    using Xunit;
    using ReportFormat = NormeRex.PlugIns.Reporting.ReportFormat;

    /// <summary>
    /// The Analysis command line, macros and context help, resolved as the
    /// desktop programs register them. The context help object itself (IContextHelp takes a WPF
    /// Window) does not load under Mono: its lookup is tested.
    /// </summary>
    public class ScriptingTests
    {
        private class ProgramContainer : DependencyContainer
        {
            public ProgramContainer()
            {
                RegisterSingleton<AnalysisArgumentsOperations>();
                RegisterSingleton<ILog, Log>();
            }
        }

        [Fact]
        public void AnalysisCommandLineFillsTheLaunchParameters()
        {
            var argumentsFile = Path.GetTempFileName();
            File.WriteAllText(argumentsFile, "\"/import-field:A:C:\\data\\field 1.csv\" /calc /print /exit");
            try
            {
                using (var container = new ProgramContainer())
                {
                    var parameters = container.Resolve<AnalysisArgumentsOperations>().Parse(new[]
                    {
                        "@" + argumentsFile, "/import-raw:C:\\data\\raw.txt", "/export-report:xslt1:html:C:\\r.xsl:nolaunch", "/tab:2"
                    });

                    Assert.Equal("C:\\data\\raw.txt", parameters.RawDataFilePath);
                    Assert.Equal("A", parameters.FieldDataIndex);
                    Assert.Equal("C:\\data\\field 1.csv", parameters.FieldDataFilePath);
                    Assert.True(parameters.Calculate && parameters.Print && parameters.Exit);
                    Assert.Equal(ReportFormat.XSLT, parameters.ReportFormat);
                    Assert.Equal("html", parameters.XsltOutputExtension);
                    Assert.Equal("C:\\r.xsl", parameters.XsltFilePath);
                    Assert.True(parameters.ReportNoLaunch);
                    Assert.Equal(2, parameters.InitialTab);

                    var package = container.Resolve<AnalysisArgumentsOperations>().Parse(new[] { "\"C:\\my run.assay-results\"", "/export-report:pdf" });
                    Assert.Equal("C:\\my run.assay-results", package.AssayPackageFilePath);
                    Assert.Equal(ReportFormat.PDF, package.ReportFormat);
                }
            }
            finally
            {
                File.Delete(argumentsFile);
            }
        }

        [Theory]
        [InlineData("/tab:two")]
        [InlineData("/export-report:rtf")]
        [InlineData("/import-field:C.csv")]
        [InlineData("/calculate")]
        [InlineData("C:\\run.txt")]
        public void MalformedSwitchIsRefused(string argument)
        {
            var parameters = new AnalysisArgumentsOperations().Parse(new[] { argument });

            Assert.Null(parameters.InitialTab);
            Assert.Equal(ReportFormat.None, parameters.ReportFormat);
            Assert.False(parameters.IsFieldDataImportSet);
            Assert.False(parameters.Calculate);
            Assert.Null(parameters.AssayPackageFilePath);
        }

        [Fact]
        public void MacrosAreReplacedFromTheApplicationSource()
        {
            using (var container = new ProgramContainer())
            {
                IMacroSource source = new MergedMacroSource(container.Resolve<ApplicationMacroSource>());

                var mta = source.GetMacros(new MacroContext(MacroContextTypes.Application, KnownMacroStyles.CurlyOrCurlyAndEscapedTriOrTriEscaped));
                var pc = Environment.MachineName;
                Assert.Equal($"{pc}-{pc}-{pc} {{Unknown}}", mta.Replace("{PCName}-{{{PCName}}}-[[[PCName]]] {Unknown}"));

                var reporting = source.GetMacros(new MacroContext(MacroContextTypes.Application, KnownMacroStyles.TriBrackets));
                Assert.Equal("{PCName}", reporting.Replace("{PCName}"));
                Assert.Contains(reporting.Enumerate(), macro => macro.Name == "[[[PCName]]]");
                Assert.Empty(source.GetMacros(new MacroContext(MacroContextTypes.Metadata, KnownMacroStyles.TriBrackets)).Enumerate());
            }

            var bundle = new FixedMacroBundle(KnownMacroStyles.CurlyBraces, new FixedMacro("Run", "run", "a/b"));
            Assert.Equal("a b.pdf", bundle.ReplaceFileName("{Run}.pdf"));
        }

        [Fact]
        public void ContextHelpLooksTopicsUpInTheHelpFile()
        {
            Assert.Equal(HelpNavigator.TopicId, HelpContext.Instance.GetNavigator("1002"));
            Assert.Equal(HelpNavigator.Topic, HelpContext.Instance.GetNavigator("C_Desktop\\D2_Rack_Editor\\Racks.htm"));
            Assert.Equal(HelpNavigator.TableOfContents, HelpContext.Instance.GetNavigator(string.Empty));

        }
    }
}
