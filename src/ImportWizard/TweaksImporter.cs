/*
 * When a package is opened as a protocol, this reads the tweaks file named in the launch
 * parameters and deserializes it into ProtocolTweaks. ProtocolTweaksService then rewrites the
 * protocol XML text, and the result overwrites the protocol file. Control runs from
 * ImportProtocolTweaks through GetDataFile, GetTweak and ApplyTweakToProtocol to
 * SaveProtocolToFile. Every early exit returns false, and only a written file returns true. A
 * tweaks file that cannot be read or parsed is logged and rethrown as
 * AnalysisInitializationException.
 */
namespace ImportWizard
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml;

    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Analysis.Models;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.Logging;

    /// <summary>
    /// The class that applies the protocol tweaks of a data package onto the protocol.
    /// </summary>
    internal class TweaksImporter
    {
        private readonly IFileSystem fileSystem;

        private readonly IProtectedFileOperations protectedFileOperations;

        private readonly AnalysisLaunchParameters launchParams;

        private readonly NormeRex.Desktop.Controls.INotificationScreen notificationScreen;

        private readonly ProtocolTweaksService analysisTweaksApplier;

        private readonly ILog log;

        public TweaksImporter(
            IFileSystem fileSystem,
            IProtectedFileOperations protectedFileOperations,
            AnalysisLaunchParameters launchParameters,
            NormeRex.Desktop.Controls.INotificationScreen notificationScreen,
            ProtocolTweaksService analysisTweaksApplier,
            ILog log)
        {
            // Each dependency is checked once here, so the methods below use the fields without
            // further null checks.
            this.fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
            this.protectedFileOperations = protectedFileOperations ?? throw new ArgumentNullException(nameof(protectedFileOperations));
            this.launchParams = launchParameters ?? throw new ArgumentNullException(nameof(launchParameters));
            this.notificationScreen = notificationScreen ?? throw new ArgumentNullException(nameof(notificationScreen));
            this.analysisTweaksApplier = analysisTweaksApplier ?? throw new ArgumentNullException(nameof(analysisTweaksApplier));
            this.log = log ?? throw new ArgumentNullException(nameof(log));
        }

        private IFileSystem FileSystem => this.fileSystem;

        private IProtectedFileOperations ProtectedFileOperations => this.protectedFileOperations;

        private AnalysisLaunchParameters LaunchParams => this.launchParams;

        private NormeRex.Desktop.Controls.INotificationScreen NotificationScreen => this.notificationScreen;

        private ProtocolTweaksService AnalysisTweaksApplier => this.analysisTweaksApplier;

        private ILog Log => this.log;

        /// <summary>
        /// Applies Data Package's protocol tweaks onto the associated protocol.
        /// </summary>
        /// <param name="content">Specifies the content of the Analysis package.</param>
        /// <returns>Returns true when changes were saved to the protocol file, otherwise returns false.</returns>
        public bool ImportProtocolTweaks(NormeRex.Desktop.Analysis.Package.PackageContent content)
        {
            // Packages not opened as a protocol are left untouched: nothing is read and the result
            // is false.
            if (!content.IsOpenedAsProtocol)
            {
                return false;
            }

            var dataFile = this.GetDataFile();

            // A blank tweaks path or a file that does not exist is not an error; the import is
            // skipped and the protocol stays as it is.
            if (dataFile is null || !this.ProtectedFileOperations.Exists(dataFile))
            {
                return false;
            }

            // GetTweak throws on a bad file, so the progress message below is shown only after the
            // tweaks parsed.
            NormeRex.Data.Xml.ProtocolTweaks tweak = this.GetTweak(dataFile);
            this.NotificationScreen.UpdateMessage("Merging protocol tweaks: " + dataFile.Name + "...");

            string protocolFilePath = content.Protocol.AssayXmlFilePath;
            return this.ApplyTweakToProtocol(protocolFilePath, tweak);
        }

        private IFile GetDataFile()
        {
            string tweaksFilePath = this.LaunchParams.TweaksFilePath;
            // The value is wrapped in quotes so that an empty or whitespace-only setting is still
            // visible in the log.
            this.Log.Debug(
                            "Import-tweaks value: " + "\"" + tweaksFilePath + "\"",
                            LastExceptionHolder.LastException);
            // Null, empty or whitespace-only paths give null instead of a file handle, which the
            // caller treats as having no tweaks to apply.
            return string.IsNullOrWhiteSpace(tweaksFilePath) ? null : this.FileSystem.GetFile(tweaksFilePath);
        }

        private ProtocolTweaks GetTweak(IFile file)
        {
            try
            {
                // The whole file is read as text and deserialized in one step, so both a read
                // failure and a parse failure land in the catch below.
                return NormeRex.Data.ModelSerializer.DeserializeString<ProtocolTweaks>(ProtectedFileOperations.ReadText(file));
            }
            catch (Exception ex)
            {
                // Only the file name, not the full path, goes into the message that is logged and
                // thrown.
                var msg = "Protocol tweaks file " + Path.GetFileName(file.Path) + " is not valid.";
                Log.Error(msg, ex);
                throw new AnalysisInitializationException(msg, ex);
            }
        }

        private bool ApplyTweakToProtocol(string protocolFilePath, NormeRex.Data.Xml.ProtocolTweaks tweaks)
        {
            var file = this.FileSystem.GetFile(protocolFilePath);
            var xml = this.ProtectedFileOperations.ReadText(file);
            // A null tweaks object, a null Tweak collection or an empty one all count as nothing
            // to apply: for a null collection `?.Any()` gives null, which is not equal to true, so
            // false is returned and the file is not written.
            if (tweaks is null || !(tweaks.Tweak?.Any() == true))
            {
                return false;
            }

            var newXml = this.AnalysisTweaksApplier.ApplyTweaks(xml, tweaks);
            var doc = new XmlDocument();
            // Loading the rewritten text throws if it is not well-formed XML, and this happens
            // before the protocol file is opened and truncated.
            doc.LoadXml(newXml);
            this.SaveProtocolToFile(doc, protocolFilePath);
            return true;
        }

        private void SaveProtocolToFile(XmlDocument xdoc, string protocolFilePath)
        {
            // Entitize writes line breaks inside values as character references so they survive a
            // later parse, and Indent reformats the document. CloseOutput also closes the stream
            // when the writer is disposed.
            var settings = new XmlWriterSettings()
            {
                NewLineHandling = NewLineHandling.Entitize,
                CloseOutput = true,
                Indent = true
            };

            // FileMode.Create truncates an existing protocol file or creates it. FileShare.None
            // blocks other opens while it is written. This write goes through System.IO.File
            // directly, not through the file system abstractions used for reading.
            using (var fs = File.Open(protocolFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                using (var writer = XmlWriter.Create(fs, settings))
                {
                    xdoc.WriteTo(writer);
                }
            }
        }
    }
}
