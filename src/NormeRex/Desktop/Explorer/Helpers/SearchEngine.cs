/*
 * Searches a downloaded catalogue of assay protocols for the text in SearchQuery and returns the
 * matches ranked by score. SearchProtocolsAsync runs the loading and ranking on a thread-pool
 * thread and hands the outcome back through a TaskCompletionSource. GetProtocols gets the
 * catalogue by downloading a zip package from the configured service, unpacking a temporary copy
 * and deserializing its XML file. SearchResult carries the success flag and either the ranked
 * protocols or an error message. SearchQuery should be set before calling SearchProtocolsAsync,
 * and it is read again whenever the returned protocols are enumerated.
 */
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Packages;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace NormeRex.Desktop.Explorer.Helpers
{
    public partial class SearchEngine
    {
        /// <summary>
        /// Each collaborator is null-checked in the constructor, so the private accessors below can
        /// be used without further tests.
        /// </summary>
        private readonly IAssayData assayData;
        private readonly IProtectedFileOperations fileOperations;
        private readonly IAssayPackageManager assayPackageManager;
        private readonly IReadOnlySettings settings;
        private readonly ISandbox sandbox;
        private readonly ILog log;
        /// <summary>
        /// The catalogue whose Assay entries are ranked; it is only read after TryLoadProtocols
        /// reports success.
        /// </summary>
        private AssayProtocols protocols;

        internal SearchEngine(
            IAssayData assayData,
            IProtectedFileOperations fileOperations,
            IAssayPackageManager assayPackageManager,
            IReadOnlySettings settings,
            ISandbox sandbox,
            ILog log)
        {
            this.assayData = assayData ?? throw new ArgumentNullException(nameof(assayData));
            this.fileOperations = fileOperations ?? throw new ArgumentNullException(nameof(fileOperations));
            this.assayPackageManager = assayPackageManager ?? throw new ArgumentNullException(nameof(assayPackageManager));
            this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
            this.sandbox = sandbox ?? throw new ArgumentNullException(nameof(sandbox));
            this.log = log ?? throw new ArgumentNullException(nameof(log));

            // The query starts empty rather than null, so reading it before a caller sets it still
            // gives a string.
            SearchQuery = string.Empty;
        }

        private IAssayData AssayData => assayData;
        private IProtectedFileOperations FileOperations => fileOperations;
        private IAssayPackageManager AssayPackageManager => assayPackageManager;
        private IReadOnlySettings Settings => settings;
        private ISandbox Sandbox => sandbox;
        private ILog Log => log;

        public string SearchQuery { get; set; }

        public async Task<SearchResult> SearchProtocolsAsync()
        {
            // The callback completes this source exactly once, through either SetResult or
            // SetException, and the awaited task takes that outcome.
            var task = new TaskCompletionSource<SearchResult>();
            var _ = ThreadPool.QueueUserWorkItem(
                o =>
                {
                    try
                    {
                        // A failed load gives an unsuccessful result with an empty sequence rather
                        // than null.
                        if (!TryLoadProtocols())
                        {
                            task.SetResult(new SearchResult(
                                result: false,
                                protocols: Enumerable.Empty<AssayProtocolsAssay>()));
                        }
                        else
                        {
                            // The query is deferred and stored unevaluated, so Search runs, and
                            // SearchQuery is read, each time the caller enumerates Protocols, on
                            // the caller's thread. Search is called for filtering and again for
                            // sorting. Example: scores B=3, C=0, A=3, D=1 give A, B, D, and C is
                            // dropped.
                            var sortedList = protocols
                                .Assay
                                .Where(a => Search(a, SearchQuery) > 0)
                                .OrderByDescending(a => Search(a, SearchQuery)) // sort by score
                                .ThenBy(a => a.DisplayName); // within same score just sort by display name

                            task.SetResult(new SearchResult(
                                result: true,
                                protocols: sortedList));
                        }
                    }
                    catch (Exception ex)
                    {
                        // await rethrows this exception to the caller.
                        task.SetException(ex);
                    }
                });

            return await task.Task;
        }

        /// <summary>
        /// This is an ordinal, case-insensitive substring test, so Contains("Glucose", "GLU") is
        /// true.
        /// </summary>
        private static bool Contains(string a, string b)
        {
            return a.IndexOf(b, StringComparison.OrdinalIgnoreCase) != -1;
        }

        /// <summary>
        /// Returns null both when the package has no .xml file and when any step throws (which is
        /// logged), so a null return does not say which happened.
        /// </summary>
        private AssayProtocols GetProtocols()
        {
            IAssayPackage package = null;
            var tempfile = string.Empty;

            try
            {
                var localProtocolPackagefilename = DownloadProtocolPackageToLocalTempFile();

                if ((string.IsNullOrEmpty(localProtocolPackagefilename) == false)
                    && (File.Exists(localProtocolPackagefilename) == true))
                {
                    // Unpacking works on a sandboxed temporary copy, which leaves the downloaded
                    // package in the settings folder.
                    tempfile = FileOperations.CopyToTemp(
                        localProtocolPackagefilename,
                        Sandbox);

                    package = AssayPackageManager.UnPack(tempfile);
                    // Only the top folder is searched, and the extension must equal ".xml" by
                    // ordinal comparison, so "data.XML" is skipped.
                    var protocolsFilename = Directory
                        .GetFiles(package.UnPackedFolder)
                        .FirstOrDefault(f => string.Equals(Path.GetExtension(f), ".xml"));

                    if (protocolsFilename == null)
                    {
                        return null;
                    }

                    var serializer = new XmlSerializer(typeof(AssayProtocols));

                    using (var reader = XmlReader.Create(protocolsFilename))
                    {
                        return (AssayProtocols)serializer.Deserialize(reader);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(
                    "Failed to download assay protocol packages from a web location.",
                    ex);
            }
            finally
            {
                // The finally block runs on every exit, including the early null return and the
                // return of the deserialized catalogue.
                if (package != null)
                {
                    package.Dispose();
                }

                // Only the temporary copy is deleted. The downloaded package stays in the settings
                // folder.
                if (File.Exists(tempfile))
                {
                    File.Delete(tempfile);
                }
            }

            return null;
        }

        private string DownloadProtocolPackageToLocalTempFile()
        {
            // The scheme, host and port come from the service root, but its path is replaced by
            // the package name.
            var uriBuilder = new UriBuilder(Settings.NormeRexServiceRoot)
            {
                Path = "desktop-assayprotocols.zip"
            };

            using (var webClient = new WebClient())
            {
                // The folder is created first, so the download has a place to write.
                if (!Directory.Exists(AssayData.SettingsFolderPath))
                {
                    var _ = Directory.CreateDirectory(AssayData.SettingsFolderPath);
                }

                // Each call uses the same fixed file name inside the settings folder.
                var localProtocolPackagefilename = Path.Combine(
                    AssayData.SettingsFolderPath,
                    "desktop-assay-protocols.zip");

                FileOperations.Execute(
                    path => webClient.DownloadFile(uriBuilder.Uri, path),
                    localProtocolPackagefilename);

                return localProtocolPackagefilename;
            }
        }
    }

    /// <summary>
    /// Holds the outcome of a search. The first constructor sets only Protocols and the second sets
    /// only ErrorMessage, so the other one stays null.
    /// </summary>
    public class SearchResult
    {
        private readonly bool result;
        private readonly IEnumerable<AssayProtocolsAssay> protocols;
        private string errorMessage;

        public SearchResult(bool result, IEnumerable<AssayProtocolsAssay> protocols)
        {
            this.result = result;
            // The sequence is kept as given, so a deferred query is evaluated when Protocols is
            // enumerated.
            this.protocols = protocols;
        }

        /// <summary>
        /// A search that found no protocols, with the reason (such as an empty query).
        /// </summary>
        public SearchResult(bool result, string errorMessage)
        {
            this.result = result;
            this.ErrorMessage = errorMessage;
        }

        public bool Result => result;
        public IEnumerable<AssayProtocolsAssay> Protocols => protocols;

        public string ErrorMessage
        {
            get { return errorMessage; }
            private set { errorMessage = value; }
        }
    }
}
