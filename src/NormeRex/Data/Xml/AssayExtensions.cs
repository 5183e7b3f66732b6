using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace NormeRex.Data.Xml
{
    /// <summary>
    /// Extensions to work with new Assay type
    /// </summary>
    public static class AssayExtensions
    {
        /// <summary>
        /// Gets all matrices from an assay.
        /// </summary>
        /// <param name="assay">The assay.</param>
        /// <returns>Null if no measurements are present, else a list of matrices.</returns>
        public static List<Matrix> GetAllMatrices(this assay assay)
        {
            // An MTA assay takes its matrices from the plugin configuration, not from its
            // measurements.
            var mta = assay.GetMTAConfiguration();
            if (mta != null)
                return mta.GetAllMatrices(mta.GetRawMatrices(), false);

            // The deep clone means callers can change the returned matrices without touching the
            // assay's own measurements.
            var assayClone = assay.Clone(true);

            return assayClone?.Measurements?.ToList();
        }

        /// <summary>
        /// Determines whether this assay is measured using an MTA plugin.
        /// </summary>
        /// <param name="assay">The assay.</param>
        /// <returns>True if assay is measured using an MTA plugin; otherwise false.</returns>
        public static bool GetIsMTA(this assay assay)
        {
            if (assay == null)
                return false;

            return assay.PlugIn?.Type == assayPlugInType.MatrixTransformAnalysis;
        }

        /// <summary>
        /// Gets the MTA configuration.
        /// </summary>
        /// <param name="assay">The assay.</param>
        /// <returns>Null if assay does not contain an MTA configuration; otherwise the deserialized MTA configuration.</returns>
        public static MatrixTransformAnalysis GetMTAConfiguration(this assay assay)
        {
            // A null assay or a non-MTA plugin both give null, so callers need only a null check.
            if (!assay.GetIsMTA())
                return null;

            return ModelSerializer.DeserializeString<MatrixTransformAnalysis>(assay.PlugIn?.Any?.OuterXml, true);
        }

        /// <summary>
        /// Sets the MTA configuration.
        /// </summary>
        /// <param name="assay">The assay.</param>
        /// <param name="mta">The MTA.</param>
        public static void SetMTAConfiguration(this assay assay, MatrixTransformAnalysis mta)
        {
            var xml = new XmlDocument();
            xml.LoadXml(mta.SerializeToString());

            // Replaces the whole plugin element, dropping any earlier plugin settings and forcing
            // the MTA type.
            assay.PlugIn = new assayPlugIn
            {
                Type = assayPlugInType.MatrixTransformAnalysis,
                Any = xml.DocumentElement
            };
        }
    }
}
