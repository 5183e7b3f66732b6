/*
 * Builds the processor data for an analysis run from an assay and its run details. One public
 * Create takes containers that are already prepared, and the other derives containers and field
 * data from evaluation results. Both pass into the private Create, which builds the layout, gets
 * the MTA configuration, validates the layout's group numbering and collects scalar parameters
 * with user-data overrides. Unless the caller suppresses it, the configuration is macro-expanded
 * through a composite of the analysis's own bundle and any MTA-context macros from the root
 * source.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AnalysisEvaluation;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Macro;
using NormeRex.Macro.Desktop;
using NormeRex.Macro.Desktop.Bundles;
using NormeRex.Macro.Desktop.Utility;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Context
{
    public class ProcessorDataFactory : IProcessorDataFactory
    {
        /// <summary>
        /// Null when the parameterless constructor is used, and then only the analysis's own macro
        /// bundle is applied.
        /// </summary>
        private readonly IRootMacroSource macroSource;

        public ProcessorDataFactory()
        {
        }

        public ProcessorDataFactory(IRootMacroSource macroSource)
        {
            if (macroSource == null) throw new ArgumentNullException(nameof(macroSource));

            this.macroSource = macroSource;
        }

        private IRootMacroSource MacroSource => macroSource;

        /// <summary>
        /// Supported measurements come from the assay alone, with no MTA configuration. A null
        /// flagged-point sequence passes through as null, and no vector properties are supplied.
        /// </summary>
        public IProcessorData Create(assay assay, AssayRunDetails runDetails, Containers<double> containers, FieldContainers fieldContainers, bool suppressMacroExpansion = false) {
            var supportedMeasurements = new SupportedMeasurements(assay);
            return Create(assay, runDetails, supportedMeasurements, containers, fieldContainers, runDetails.GetFlaggedPointsAndPositions()?.ToList(), null, suppressMacroExpansion);
        }

        /// <summary>
        /// The configuration is resolved here so that supported measurements reflect it. The
        /// private Create resolves it again for the returned data.
        /// </summary>
        public IProcessorData Create(EvaluationResults evaluationResults, AssayRunDetails runDetails, IReadOnlyDictionary<string, IEnumerable<double>> vectorProperties = null, bool suppressMacroExpansion = false)
        {
            var assay = evaluationResults.GetAssay();

            var mtaConfiguration = GetMatrixTransformAnalysis(assay, runDetails, suppressMacroExpansion);
            var layout = LayoutDetailsFactory.FromAssayData(assay, runDetails);
            var supportedMeasurements = new SupportedMeasurements(assay, mtaConfiguration);
            var flaggedDataPoints = evaluationResults.GetFlaggedPointsAndPositions().ToList();
            var containers = evaluationResults.GetContainers(supportedMeasurements, layout, flaggedDataPoints);
            // Field data is parsed only when the run's user data carries it, sized by the
            // container position count; otherwise fieldContainers stays null.
            var fieldData = runDetails.Assay.UserData.FieldData != null
                ? PmcFieldDataParser.Parse(runDetails.Assay.UserData.FieldData.Contents.Value,
                    supportedMeasurements, containers.NumPositions)
                : null;

            return Create(assay, runDetails, supportedMeasurements, containers, fieldData, flaggedDataPoints, vectorProperties, suppressMacroExpansion);
        }

        private IProcessorData Create(
            assay assay, 
            AssayRunDetails assayRunDetails,
            SupportedMeasurements supportedMeasurements,
            Containers<double> containers,
            FieldContainers fieldContainers,
            List<DataPointReference> flaggedDataPoints,
            IReadOnlyDictionary<string, IEnumerable<double>> vectorProperties = null,
            bool suppressMacroExpansion = false)
        {
            // Layout and configuration are rebuilt from the assay and run details rather than
            // taken from the callers.
            var layout = LayoutDetailsFactory.FromAssayData(assay, assayRunDetails);
            var mtaConfiguration = GetMatrixTransformAnalysis(assay, assayRunDetails, suppressMacroExpansion);

            // This runs before the result object is built, so an invalid layout throws
            // InvalidLayoutException and nothing is returned.
            ValidateLayout(layout);

            return new AnalysisProcessorData(supportedMeasurements, mtaConfiguration, containers, fieldContainers, layout)
            {
                Assay = assay,
                AssayRunDetails = assayRunDetails,
                FlaggedDataPoints = flaggedDataPoints,
                ScalarProperties = GetScalarProperties(assay, assayRunDetails),
                VectorProperties = vectorProperties,
                UnknownSampleNames = assayRunDetails.GetSampleNames()
            };
        }

        /// <summary>
        /// Returns the assay's configuration as it stands when expansion is suppressed. Otherwise
        /// it returns the new instance that ApplyMacroBundle deserializes.
        /// </summary>
        private MatrixTransformAnalysis GetMatrixTransformAnalysis(
            assay assay, AssayRunDetails assayRunDetails, bool suppressMacroExpansion)
        {
            var configuration = assay.GetMTAConfiguration();

            if (!suppressMacroExpansion)
            {
                var macroBundle = BuildMacroBundle(configuration, assayRunDetails);
                configuration = configuration.ApplyMacroBundle(macroBundle);
            }

            return configuration;
        }

        private IMacroBundle BuildMacroBundle(MatrixTransformAnalysis mtaConfiguration, AssayRunDetails assayRunDetails)
        {
            return new CompositeMacroBundle(
                GetMacroBundles(mtaConfiguration, assayRunDetails)
                    .ToArray());
        }

        /// <summary>
        /// The analysis's own bundle is always yielded first. Root-source macros follow only when a
        /// source exists and returns a non-null bundle for the MTA context.
        /// </summary>
        private IEnumerable<IMacroBundle> GetMacroBundles(MatrixTransformAnalysis mtaConfiguration, AssayRunDetails assayRunDetails)
        {
            yield return new MatrixTransformMacroBundle(mtaConfiguration, assayRunDetails);

            var sourceMacros = MacroSource?.GetMacros(KnownMacroContexts.MTA);
            if (sourceMacros != null)
                yield return sourceMacros;
        }

        /// <summary>
        /// Checks group numbering at each container index, and the first failing index throws. With
        /// zero containers nothing is checked.
        /// </summary>
        private void ValidateLayout(LayoutDetails.Layout layout)
        {
            for (var i = 0; i < layout.Containers.Count; i++)
            {
                if (!LayoutDetailsFiltration.ValidateLayoutGroupNumbering(layout, i))
                {
                    throw new InvalidLayoutException();
                }
            }
        }

        private Dictionary<string, double> GetScalarProperties(assay assay,
            AssayRunDetails assayRunDetails)
        {
            // Starts from the Parameter section's entries whose TransNumSpecified is false, keyed
            // by id without regard to case. A missing section or entry list gives an empty
            // dictionary, and ids that differ only by case make ToDictionary throw.
            var parameters = assay.sections.FirstOrDefault(s => s.id == assaySectionID.Parameter)?.ParamEntry
                ?.Where(p => !p.TransNumSpecified)
                .ToDictionary(p => p.id, p => p.Data, StringComparer.InvariantCultureIgnoreCase)
                    ?? new Dictionary<string, double>();

            if (assayRunDetails.Assay.UserData == null)
                return parameters;

            var assignment = assayRunDetails.Assay.UserData.Properties;

            if (assignment == null)
                return parameters;

            // User properties only override parameters that already exist, and unknown ids are
            // ignored. Values convert with the invariant culture, so a string "1.5" becomes 1.5
            // whatever the machine's locale.
            foreach (var a in assignment.Where(p => parameters.ContainsKey(p.Id)))
                parameters[a.Id] = Convert.ToDouble(a.Value, CultureInfo.InvariantCulture);

            return parameters;
        }
    }
}
