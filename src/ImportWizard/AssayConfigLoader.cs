using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Assays;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Packages;

namespace ImportWizard
{
    /// <summary>
    /// Holds the deserialized protocol and the objects derived from it; every public property stays
    /// unset until LoadFromProtocol or SaveAsVersion has run.
    /// </summary>
    internal class AssayConfigLoader
    {
        #region Public Properties

        public string Xml { get; private set; }
        public assay Assay { get; private set; }
        public SupportedMeasurements Measurements { get; private set; }
        public ConfigParameters Parameters { get; private set; }

        /// <summary>
        /// Gets the version of the protocol when it was first opened in the application.
        /// </summary>
        public Version OriginalProtocolVersion { get; private set; }
        #endregion

        #region Private Properties

        private readonly IAssayPackageContent _content;
        private readonly ILog _log;

        private IAssayPackageContent Content { get { return _content; } }
        private ILog Log { get { return _log; } }
        private IAssayPackageProtocol Protocol { get { return Content.Protocol; } }
        private SectionFactory SectionFactory { get; set; }

        #endregion

        #region Constructor

        public AssayConfigLoader(IAssayPackageContent content, ILog log)
        {
            if (content == null)
                throw new ArgumentNullException("content");
            _content = content;
            _log = log ?? throw new ArgumentNullException("log");
        }

        #endregion

        #region Loading methods

        /// <summary>
        /// Records the version found on first load so later saves can be compared against it;
        /// SaveAsVersion leaves OriginalProtocolVersion unchanged until RefreshOriginalVersion is
        /// called.
        /// </summary>
        public void LoadFromProtocol()
        {
            AssignLoadedXmlFields(Protocol.AssayXml.OuterXml);
            OriginalProtocolVersion = Parameters.Version;
        }

        public void SaveAsVersion(Version newVersion)
        {
            // The new version is applied to a fresh deserialized copy, so the in-memory Assay is
            // untouched until the reload below.
            var document = ModifyVersion(Protocol.AssayXml.OuterXml, newVersion);

            // Save the document to the proper location in the package
            File.WriteAllText(Protocol.AssayXmlFilePath, document);
            // Refresh the in-memory objects
            AssignLoadedXmlFields(Protocol.AssayXml.OuterXml);
        }

        /// <summary>
        /// Call after a save is accepted so the saved version becomes the baseline.
        /// </summary>
        public void RefreshOriginalVersion()
        {
            OriginalProtocolVersion = Parameters.Version;
        }

        /// <summary>
        /// Reloads the in-memory objects from the protocol now in the package (after its XML was
        /// rewritten); unlike LoadFromProtocol, OriginalProtocolVersion stays the version first
        /// opened. The application version is the caller's; the protocol is read as it is.
        /// </summary>
        public void Configure(Version appVersion)
        {
            AssignLoadedXmlFields(Protocol.AssayXml.OuterXml);
        }

        #endregion

        #region Sections

        /// <summary>
        /// Lazily yields one section per assay section the factory recognizes; a null from the
        /// factory means the section is skipped. The sample IDs section is always last and only
        /// appears when the parameters ask for it.
        /// </summary>
        public IEnumerable<ConfigSectionBase> EnumerateSections()
        {
            foreach (var assaySection in Assay.sections)
            {
                var section = SectionFactory.CreateSection(assaySection);

                if (section != null)
                {
                    yield return section;
                }
            }

            if (Parameters.HasSampleIds)
            {
                yield return SectionFactory.CreateSampleIdsSection();
            }
        }
        #endregion

        #region Methods

        public string ReadBindingsFile()
        {
            return ReadFileContent(Protocol.AssayBindingsFilePath);
        }

        /// <summary>
        /// Modifies the version of the protocol document.
        /// </summary>
        /// <param name="document">The full XML Document of the protocol.</param>
        /// <param name="newVersion">The selected protocol version number to save.</param>
        /// <returns>The serialized protocol document carrying the new version.</returns>
        private static string ModifyVersion(string document, Version newVersion)
        {
            var assayObj = ModelSerializer.DeserializeString<assay>(document);
            assayObj.version = newVersion.ToString();
            return ModelSerializer.SerializeToString(assayObj);
        }

        /// <summary>
        /// Assigns to the member fields the protocol XML and the associated data structures related to that XML.
        /// </summary>
        /// <param name="sanitizedXml">The pre-sanitized protocol XML.</param>
        private void AssignLoadedXmlFields(string sanitizedXml)
        {
            // Fields are assigned in dependency order: Measurements needs Assay, and
            // SectionFactory needs both Parameters and Measurements, so reordering these steps
            // leaves stale or null inputs.
            Xml = sanitizedXml;
            Assay = ModelSerializer.DeserializeString<assay>(sanitizedXml);
            // A document that fails to deserialize leaves Xml already replaced but Assay null, so
            // the loader must not be used after this throws.
            if (Assay == null)
            {
                throw new Exception("The assay document structure is invalid.");
            }

            Measurements = new SupportedMeasurements(Assay, MatrixTransformHolder.Value);

            Parameters = LoadConfigParameters();
            SectionFactory = new SectionFactory(Parameters, Measurements);
        }

        private ConfigParameters LoadConfigParameters()
        {
            var parameters = AssayDataHelpers.LoadConfigParameters(Assay, Protocol);

            var layouts = parameters.LayoutDetails;
            // A missing layout list and an empty one are both rejected, because only the newer
            // layout format is handled.
            if (layouts == null || !(layouts.Items?.Any() ?? false))
            {
                throw new NotImplementedException(
                    "Legacy assay.xml layouts are not currently supported.");
            }

            return parameters;
        }

        /// <summary>
        /// Returns null rather than throwing for an empty path, a missing file or a read error, so
        /// callers must treat null as "no content".
        /// </summary>
        private string ReadFileContent(string filePath)
        {
            Log.Debug("Reading content from " + filePath + ".", LastExceptionHolder.LastException);
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return null;
            }

            StreamReader reader = null;
            try
            {
                reader = new StreamReader(filePath);
                return reader.ReadToEnd();
            }
            catch (Exception ex)
            {
                Log.Error("Unhandled exception while reading content of file: " + filePath + ".", ex);
                return null;
            }
            finally
            {
                // Closing in finally releases the file handle on both the success and the error
                // path.
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        #endregion
    }
}
