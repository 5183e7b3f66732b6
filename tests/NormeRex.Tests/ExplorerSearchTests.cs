namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Threading.Tasks;
    using NormeRex.Desktop.Explorer.Helpers;
    using NormeRex.Desktop.Impersonation;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.Security;
    using NormeRex.Packages;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.Packages;
    using Xunit;

    /// <summary>
    /// The Explorer's protocol search (SearchEngine, as the search results step runs it): the assay
    /// catalogue is fetched from the NormeRex service as a package, unpacked and searched.
    /// </summary>
    public class ExplorerSearchTests
    {
        private const string Catalogue =
            "<AssayProtocols DataRoot=\"http://example.org/\">" +
            "<Assay ShortName=\"IL6\" DisplayName=\"Interleukin 6 ELISA\" Searchable=\"cytokine\" Overview=\"Sandwich assay\">a</Assay>" +
            "<Assay ShortName=\"TNF\" DisplayName=\"TNF alpha\" Searchable=\"cytokine ELISA\" Overview=\"\">b</Assay>" +
            "<Assay ShortName=\"ATP\" DisplayName=\"ATP luminescence\" Searchable=\"viability\" Overview=\"Cell viability\">c</Assay>" +
            "<Assay ShortName=\"BCA\" DisplayName=\"Bradford ELISA\" Searchable=\"\" Overview=\"\">d</Assay>" +
            "</AssayProtocols>";

        [Fact]
        public async Task TheCatalogueIsSearchedByScoreThenByName()
        {
            var folder = Path.Combine(Path.GetTempPath(), "exp-search-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var port = FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://localhost:{port}/");
            listener.Start();
            try
            {
                var zip = Path.Combine(folder, "served.zip");
                var content = Directory.CreateDirectory(Path.Combine(folder, "content")).FullName;
                File.WriteAllText(Path.Combine(content, "protocols.xml"), Catalogue);
                ZipFile.CreateFromDirectory(content, zip);
                var serving = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    var bytes = File.ReadAllBytes(zip);
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                    return context.Request.Url.AbsolutePath;
                });

                var engine = Engine(folder, $"http://localhost:{port}/");
                engine.SearchQuery = "elisa";
                var result = await engine.SearchProtocolsAsync();

                Assert.Equal("/desktop-assayprotocols.zip", await serving);
                Assert.True(result.Result);
                // The display name counts most (3); with the same score, by display name; no match, not listed.
                Assert.Equal(new[] { "Bradford ELISA", "Interleukin 6 ELISA", "TNF alpha" },
                    result.Protocols.Select(p => p.DisplayName).ToArray());
            }
            finally
            {
                listener.Close();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task ACatalogueThatCannotBeFetchedGivesAFailedSearch()
        {
            var folder = Path.Combine(Path.GetTempPath(), "exp-search-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var engine = Engine(folder, $"http://localhost:{FreePort()}/");
                engine.SearchQuery = "elisa";

                var result = await engine.SearchProtocolsAsync();

                Assert.False(result.Result);
                Assert.Empty(result.Protocols);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        private static SearchEngine Engine(string folder, string serviceRoot)
        {
            var log = new Log();
            var sandbox = new SandboxBuilder(new FileStorage(log), log).Build(Path.Combine(folder, "sandbox"));
            var args = new object[]
            {
                new AssayData(Path.Combine(folder, "Settings")),
                new ImpersonatedFileOperations(new SecurityConfiguration(), new NativeImpersonation(), log),
                new AssayPackageManager(new FileStorage(log), sandbox, log),
                new Settings(serviceRoot),
                sandbox,
                log,
            };
            return (SearchEngine)Activator.CreateInstance(typeof(SearchEngine),
                BindingFlags.Instance | BindingFlags.NonPublic, null, args, null);
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private sealed class Settings : IReadOnlySettings
        {
            public Settings(string root) { NormeRexServiceRoot = root; }
            public bool DisableInternetAccess => false;
            public string NormeRexServiceRoot { get; }
        }

        private sealed class AssayData : IAssayData
        {
            public AssayData(string settings) { SettingsFolderPath = settings; }
            public string SettingsFolderPath { get; }
            public string DataRootFilePath { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public string UsersDataRootFilePath { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public bool IsDataRootConfigured { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public string ProtocolsFolderPath => throw new NotSupportedException();
            public string MeasurementsFolderPath => throw new NotSupportedException();
            public string LayoutsFolderPath => throw new NotSupportedException();
            public string ReportsFolderPath => throw new NotSupportedException();
            public string ResultsFolderPath => throw new NotSupportedException();
            public string XsltFolderPath => throw new NotSupportedException();
            public string TweaksFolderPath => throw new NotSupportedException();
            public string QualityControlFolderPath => throw new NotSupportedException();
            public string CurvesFolderPath => throw new NotSupportedException();
            public string ScriptsFolderPath => throw new NotSupportedException();
            public string ScriptsLogsFolderPath => throw new NotSupportedException();
            public void InitDataRoot(string rootPath) => throw new NotSupportedException();
            public string GetFileFilter(string folderPath) => throw new NotSupportedException();
            public IEnumerable<string> GetPageNames() => throw new NotSupportedException();
        }
    }
}
