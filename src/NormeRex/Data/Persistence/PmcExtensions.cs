namespace NormeRex.Data.Persistence
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using global::App;
    using global::NormeRex.Data.Layout;
    using static global::NormeRex.Data.Layout.LayoutDetails;
    using global::NormeRex.Data.Pmc;
    using global::NormeRex.Data.Persistence.Models;
    using global::NormeRex.Data.Xml;

    using System.Text;

    /// <summary>
    /// An extension to the PMC class
    /// </summary>
    public static class PmcExtensions
    {

        #region Non-Instance Formatting Methods


        /// <summary>
        /// Formats a single matrix as delimited text.
        /// </summary>
        /// <typeparam name="T">Generic type of the matrix items.</typeparam>
        /// <param name="matrix">The matrix to format.</param>
        /// <param name="uMatrixIndex">Index of the matrix.</param>
        /// <param name="measurements">Supported IDs for display in the output string.</param>
        /// <param name="type">Export format type.</param>
        /// <returns>A delimited <see cref="System.String"/>.</returns>
        [Obsolete("This method is used for demo purposes in scripting.")]
        public static string Format<T>(this IMatrix<T> matrix, int uMatrixIndex, SupportedMeasurements measurements, ExportType type = ExportType.PreciseInvariant)
        {
            // The export type also sets the culture: the local culture only for
            // LocalCultureFormatted, otherwise the invariant culture.
            ExportContext culture = GetFormatterCulture(type);
            var formatter = new ContainerTextFormatter(measurements, culture);
            // Single-matrix output has no multiple mode and no matrix name line.
            return formatter.FormatMatrix(matrix, uMatrixIndex);
        }

        /// <summary>
        /// Formats a single matrix as delimited text, preceded by the matrix name.
        /// </summary>
        /// <typeparam name="T">Generic type of the matrix items.</typeparam>
        /// <param name="matrix">The matrix to format.</param>
        /// <param name="zMatrixIndex">Index of the matrix.</param>
        /// <param name="containers">Containers holding the matrix names.</param>
        /// <param name="measurements">Supported IDs for display in the output.</param>
        /// <param name="type">Export format type.</param>
        /// <param name="matrixName">Name of the matrix. If null, this name will be retrieved from <paramref name="containers"/>.</param>
        /// <returns>A delimited <see cref="System.String"/></returns>
        [Obsolete("This method is used for demo purposes in scripting.")]
        public static string Format<T>(this IMatrix<T> matrix, int zMatrixIndex, ContainersBase<T> containers, SupportedMeasurements measurements, ExportType type = ExportType.PreciseInvariant, string matrixName = null)
        {
            ExportContext culture = GetFormatterCulture(type);
            var formatter = new ContainerTextFormatter(measurements, culture);
            var sb = new StringBuilder();
            // An explicit matrixName is used as given. Only a name looked up from the containers
            // gets quoted when it could be read as data.
            sb.AppendLine(matrixName ?? containers.GetContainerName(zMatrixIndex, culture));
            sb.Append(formatter.FormatMatrix(matrix, zMatrixIndex));
            return sb.ToString();
        }

        /// <summary>
        /// Lists the sample names of each container together with the matrix values.
        /// </summary>
        /// <param name="matrix">The matrix holding the values.</param>
        /// <param name="matrixIndex">Index of the matrix.</param>
        /// <param name="containers">The containers to list.</param>
        /// <param name="measurements">Supported measurements.</param>
        /// <param name="layoutDetails">Layout providing the samples.</param>
        /// <returns>A delimited <see cref="System.String"/></returns>
        [Obsolete("This method is used for demo purposes in scripting.")]
        public static string FormatCalc(this IMatrix<double> matrix, int matrixIndex, Containers<double> containers, SupportedMeasurements measurements, Layout layoutDetails)
        {
            // This always uses the default PreciseInvariant export type, so the output does not
            // depend on the local culture.
            ExportContext culture = GetFormatterCulture();
            var builder = new StringBuilder();
            for (int i = 0; i < containers.Count; i++)
            {
                // Containers are numbered from one in the output, so index 0 prints as "Container
                // 1".
                builder.AppendLine(string.Format("Container {0}", i + 1));
                builder.AppendLine(containers.GetContainerName(matrixIndex, culture));
                var groups = layoutDetails.SampleGroups(i);
                var measures = matrix.EnumerateValues().ToArray();
                var samples = groups.ToArray();
                for (int j = 0; j < samples.Length; j++)
                {
                    var sampleInfo = samples[j];
                    string sample = layoutDetails.SampleName(sampleInfo);
                    double measure = measures[j];
                    builder.AppendLine(string.Format(culture.Culture, "{0}, {1}", sample, measure));
                }
            }

            return builder.ToString();
        }

        private static ExportContext GetFormatterCulture(ExportType type = ExportType.PreciseInvariant)
        {
            // Multiple mode and matrix names are both off. The callers that use this helper format
            // one matrix at a time.
            return new ExportContext(GetCultureForType(type), type, false, false);
        }

        public static void SetFormatterLocalCultureOverride(CultureInfo cultureInfo)
        {
            // Affects only LocalCultureFormatted exports. Null restores the current culture, which
            // is read at each call.
            CultureInfo = cultureInfo;
        }

        /// <summary>
        /// Provides a formatted <see cref="System.String"/> representing the data, including the matrix names.
        /// </summary>
        /// <param name="containers">The containers to format.</param>
        /// <param name="measurements">Supported IDs for display in the output.</param>
        /// <param name="multipleMode">Whether the containers are exported in multiple mode.</param>
        /// <returns>A delimited <see cref="System.String"/></returns>
        public static string Format(this FieldContainers containers, SupportedMeasurements measurements, bool multipleMode = false)
        {
            // This overload always writes invariant formatted numbers with a name line per matrix.
            // Only the multiple mode is left to the caller.
            return containers.Format(measurements, multipleMode, ExportType.InvariantCultureFormatted, true);
        }

        /// <summary>
        /// Provides a formatted <see cref="System.String"/> representing the data in the given format.
        /// </summary>
        /// <param name="containers">The containers to format.</param>
        /// <param name="measurements">Supported IDs for display in the output.</param>
        /// <param name="multipleMode">Whether the containers are exported in multiple mode.</param>
        /// <param name="type">Export format type.</param>
        /// <param name="addMatrixName">Whether the matrix names are added to the output.</param>
        /// <returns>A delimited <see cref="System.String"/></returns>
        public static string Format(this IContainers containers, SupportedMeasurements measurements, bool multipleMode = false, ExportType type = ExportType.PreciseInvariant, bool addMatrixName = false)
        {
            // Both arguments are checked before any culture or formatter is built.
            if (containers == null)
            {
                throw new ArgumentNullException("containers");
            }
            if (measurements == null)
            {
                throw new ArgumentNullException("measurements");
            }

            var exportContext = new ExportContext(GetCultureForType(type), type, multipleMode, addMatrixName);
            var formatter = new ContainerTextFormatter(measurements, exportContext);
            return formatter.FormatContainers(containers);
        }

        private static CultureInfo GetCultureForType(ExportType type)
        {
            // The override is read on every call, so setting it changes later exports only. The
            // invariant culture ignores both the override and the current culture.
            return type == ExportType.LocalCultureFormatted ? CultureInfo ?? CultureInfo.CurrentCulture :
                        CultureInfo.InvariantCulture;
        }

        internal static string GetContainerName(this IContainers containers, int matrixIndex, ExportContext context)
        {
            // A missing name is written as an empty line, not left out, so each data block keeps
            // its name line.
            string matrixName = containers.NamesOfMatrices[matrixIndex] ?? string.Empty;

            // A name that itself parses as valid raw data in this culture is wrapped in quotes.
            // This keeps it apart from the values that follow.
            if (RawDataParser.IsValidRawData(context.Culture, matrixName))
            {
                matrixName = "\"" + matrixName + "\"";
            }

            return matrixName;
        }

        #endregion Non-Instance Formatting Methods

        #region Non-Instance Parsing Methods
        public static void SetParserLocalCultureOverride(CultureInfo cultureInfo)
        {
            // Null does not fall back to localCultureParser. It selects PmcParserHolder.PmcParser,
            // so every later localized parse goes through that parser.
            parserOverride = (cultureInfo == null) ? PmcParserHolder.PmcParser : new RawPmcParser(cultureInfo);
        }

        /// <summary>
        /// Parses the specified lines of data into a PMC <see cref="Containers{T}"/> class.
        /// </summary>
        /// <param name="lines">List of lines of data.</param>
        /// <param name="supportedMeasurements">The supported measurements for this assay.</param>
        /// <param name="layout">The layout for this assay.</param>
        /// <param name="dataPointReferences">Data point references.</param>
        /// <param name="denyMultiplePlate">Whether multiple plates are rejected.</param>
        /// <param name="isLocalized">Whether the data uses the local culture.</param>
        /// <returns>The parsed containers.</returns>
        public static Containers<double> Parse(IEnumerable<string> lines, SupportedMeasurements supportedMeasurements, 
            BaseLayout layout, 
            List<DataPointReference> dataPointReferences = null, 
            bool denyMultiplePlate = false, 
            bool isLocalized = false)
        {
            // isLocalized only chooses the parser. The lines are passed through unchanged.
            return isLocalized.GetParser().Parse(lines, supportedMeasurements, layout, dataPointReferences, denyMultiplePlate);
        }

        /// <summary>
        /// Parses the specified data.
        /// </summary>
        /// <param name="data">A delimited <see cref="System.String"/>.</param>
        /// <param name="supportedMeasurements">Supported measurements.</param>
        /// <param name="layout">Layout for this assay.</param>
        /// <param name="dataPointReferences">Data point references.</param>
        /// <param name="denyMultiplePlate">Whether multiple plates are rejected.</param>
        /// <param name="isLocalized">Whether the data uses the local culture.</param>
        /// <returns>The parsed containers.</returns>
        [Obsolete("use Parse(string, SupportedMeasurements, LayoutDetails.BaseLayout, List<DataPointReference>, bool, bool)", false)]
        public static Containers<double> Parse(this string data, SupportedMeasurements supportedMeasurements, Layout layout, List<DataPointReference> dataPointReferences = null, bool denyMultiplePlate = false, bool isLocalized = false)
        {
            // The Layout is cast to BaseLayout, so this call goes to the BaseLayout overload and
            // does not call itself.
            return Parse(data, supportedMeasurements, (BaseLayout)layout, dataPointReferences, denyMultiplePlate, isLocalized);
        }

        public static Containers<double> Parse(this string data, SupportedMeasurements supportedMeasurements, 
            BaseLayout layout,
            List<DataPointReference> dataPointReferences = null,
            bool denyMultiplePlate = false,
            bool isLocalized = false)
        {
            return isLocalized.GetParser().Parse(data, supportedMeasurements, layout, dataPointReferences, denyMultiplePlate);
        }

        [Obsolete("use PadValidationResult Validate(string, SupportedMeasurements, LayoutDetails.BaseLayout, bool)", false)]
        public static PadValidationResult Validate(string data, SupportedMeasurements supportedMeasurements, Layout layout, bool isLocalized = false)
        {
            // The cast to BaseLayout is needed here too, for the same reason.
            return Validate(data, supportedMeasurements, (BaseLayout)layout, isLocalized);
        }

        public static PadValidationResult Validate(string data, SupportedMeasurements supportedMeasurements, BaseLayout layout, bool isLocalized = false)
        {
            return isLocalized.GetParser().Validate(data, supportedMeasurements, layout);
        }

        public static Containers<double> ParseUnconstrained(IEnumerable<string> lines, SupportedMeasurements unrestrictedMeasurements, bool isLocalized, out SupportedMeasurements supportedMeasurements)
        {
            // Only lines is checked here. The measurements are left to the parser.
            if (lines == null) { throw new ArgumentNullException("lines"); }
            // The supported measurements actually found in the data come back through
            // supportedMeasurements.
            return isLocalized.GetParser().ParseUnconstrained(lines, unrestrictedMeasurements, out supportedMeasurements);
        }

        private static IPmcParser GetParser(this bool isLocalized)
        {
            // The override applies only to localized parsing. Invariant parsing always uses the
            // invariant parser.
            return isLocalized ? (parserOverride ?? localCultureParser) :
                                     invariantCultureParser;
        }

        #endregion Non-Instance Parsing Methods

        #region Non-Instance Private Fields

        /// <summary>
        /// A <see cref="System.Globalization.CultureInfo"/> override for formatting <see cref="Data.Pmc.IContainers"/>, where <see cref="ExportType.LocalCultureFormatted"/>.
        /// </summary>
        private static CultureInfo CultureInfo;

        /// <summary>
        /// Null until SetParserLocalCultureOverride is called. While it is null, localized parsing
        /// uses localCultureParser.
        /// </summary>
        private static IPmcParser parserOverride;

        private static readonly IPmcParser invariantCultureParser = new RawPmcParser(CultureInfo.InvariantCulture);

        /// <summary>
        /// The current culture is captured once, when the type is initialised. A culture change
        /// made later is not seen unless an override is set.
        /// </summary>
        private static readonly IPmcParser localCultureParser = new RawPmcParser(CultureInfo.CurrentCulture);


        #endregion Non-Instance Private Fields


    }
}
