namespace NormeRex.Tests
{
    using System;
    using System.Linq;
    using System.Reflection;
    using NormeRex.Data;
    using NormeRex.Data.Report;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns;
    using NormeRex.Scripting;
    using NormeRex.Scripting.Ui.ViewModels;
    using Xunit;

    /// <summary>
    /// The event-scripts editor of the Analysis program, below its screens: the entries of its assemblies tab.
    /// The rest does not run under Mono: the code editor's view model reaches AvalonEdit's editor (a WPF control)
    /// through its error markers, the main view model holds the tabs with WPF controls and resolves the security
    /// client (whose contract names WPF types), and every assembly the tabs load goes through the scripting host's
    /// global assembly cache lookup (fusion.dll, Windows only).
    /// </summary>
    public class ScriptingUiTests
    {
        [Fact]
        public void AssemblyEntriesShowTheirNamespacesOrWhyTheyHaveNoneAndMatchByNameOrPathOfOneVersion()
        {
            var name = new AssemblyName("Plate.Tools") { Version = new Version(1, 2, 0, 0), CodeBase = new Uri("file:///tmp/lib/Plate.Tools.dll").AbsoluteUri };
            var definition = AssemblyDefinitionModel.CreateFromAssemblyName(name);

            var loaded = AssemblyViewModel.CreateSuccessModel(definition, new[] { new NamespaceViewModel("Plate.Tools.Io") }, true);
            var empty = AssemblyViewModel.CreateSuccessModel(definition, new NamespaceViewModel[0], false, AssemblyType.Recent);
            var failed = AssemblyViewModel.CreateFailedModel("/tmp/lib/Broken.dll", "Broken");

            Assert.Equal(AssemblyType.File, loaded.AssemblyType);
            Assert.Equal("/tmp/lib/Plate.Tools.dll", loaded.Path);
            Assert.Equal("Plate.Tools.Io", Assert.Single(loaded.Namespaces).Name);
            // An assembly without namespaces, or one that could not be read, lists one message item, never to be loaded
            var none = Assert.Single(empty.Namespaces);
            Assert.Equal(AssemblyType.Recent, empty.AssemblyType);
            Assert.True(none.IsMessageItem);
            Assert.Equal("(This assembly does not contain any namespaces.)", none.CorruptedReasonMessage);
            Assert.Equal(AssemblyType.Error, failed.AssemblyType);
            Assert.True(failed.IsIncluded);
            Assert.Equal("The assembly /tmp/lib/Broken.dll couldn't be processed.", Assert.Single(failed.Namespaces).CorruptedReasonMessage);

            // A list holds an assembly once: the same name (any case) from another folder, or the same path, of the same version
            var otherFolder = AssemblyDefinitionModel.CreateFromAssemblyName(new AssemblyName("plate.tools") { Version = new Version(1, 2, 0, 0), CodeBase = new Uri("file:///opt/Plate.Tools.dll").AbsoluteUri });
            var otherVersion = AssemblyDefinitionModel.CreateFromAssemblyName(new AssemblyName("Plate.Tools") { Version = new Version(2, 0, 0, 0), CodeBase = name.CodeBase });
            Assert.True(loaded.Equals(RecentAssemblyViewModel.CreateSuccessModel(otherFolder)));
            Assert.False(loaded.Equals(RecentAssemblyViewModel.CreateSuccessModel(otherVersion)));
        }

        [Fact]
        public void DistinctEntriesHoldAnAssemblyFromTwoFoldersOnce()
        {
            AssemblyViewModel Entry(string codeBase) => AssemblyViewModel.CreateSuccessModel(
                AssemblyDefinitionModel.CreateFromAssemblyName(new AssemblyName("Plate.Tools") { Version = new Version(1, 2, 0, 0), CodeBase = codeBase }), new NamespaceViewModel[0], true);

            Assert.Single(new[] { Entry("file:///tmp/lib/Plate.Tools.dll"), Entry("file:///opt/Plate.Tools.dll") }.Distinct());
        }
    }

    /// <summary>
    /// The report XML of an analysis built from its report data (table data) by NormeRex.Data's report converter (IReportConverter,
    /// which its script data converter runs on a script's items; the programs register ReportConverter).
    /// </summary>
    public class ReportBuildersTests
    {
        [Fact]
        public void ReportXmlIsBuiltFromTheReportDataOfAnAnalysis()
        {
            IReportConverter converter = NormeRex.Data.ReportConverter.ReportConverter.Instance;

            var report = converter.Convert(new ITableData[]
            {
                new TextData { Id = "Summary", Title = "Summary", Text = "12 of 12 wells passed", IsBold = true },
                new NoteData { Id = "Remarks", Text = " ", ExcludeIfEmpty = true },
                new NoteData { Id = "Notes" },
            });

            var texts = report.Items.Cast<ReportText>().ToArray();
            Assert.Equal(new[] { "SummaryTitle", "Summary", "NotesTitle", "Notes" }, texts.Select(t => t.Id));
            Assert.Equal("Summary:", texts[0].Text.Single());
            Assert.True(texts[1].Bold);
            // An empty note marked to be left out is; another prints its placeholder in italics
            Assert.Equal("(No notes specified.)", texts[3].Text.Single());
            Assert.True(texts[3].Italics);

            var xml = ModelSerializer.SerializeToString(report);
            Assert.Equal(new[] { "Summary:", "12 of 12 wells passed", "Notes:", "(No notes specified.)" },
                ModelSerializer.DeserializeString<Report>(xml).Items.Cast<ReportText>().Select(t => t.Text.Single()));
        }
    }
}
