/*
 * Describes single plate positions for display and restores a saved assay run into the hub.
 * GetPlatePositionDescription builds a label from several parts: the layout's position ID, the
 * sample name, the measured value and, where a transform parameter table matches, that table's
 * value for the sample in the current culture. ApplyRunDetails first rebuilds any layout or
 * measurements the run lacks and stores a copy as RunDetails. It then pushes containers, layout,
 * flags, measurements, parameter tables, container IDs and tweaks into the layout and listeners in
 * a fixed order. GetMetaData, GetContainerIDs and GetTweakSources read the stored RunDetails, so
 * they follow the last applied run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ImportWizard;
using NormeRex.Data;
using NormeRex.Data.Assays;
using NormeRex.Data.Helpers;
using NormeRex.Common;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Persistence.Helpers;
using NormeRex.Data.Pmc;
using NormeRex.Data.Rack;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Scripts;

namespace NormeRex.Desktop.Analysis.Core
{
    public sealed partial class AssayProtocolDataHub : MarshalByRefObject, IFlagging, IMatrixTransformAnalysisOperations, ISections, IAssayContent, IMeasurementsOperations, IDisposable
    {
        /// <summary>
        /// Builds a one-line label. The position ID is requested for zPosition + 1, so 0-based
        /// position 0 asks for ID 1. An unused position gets only the ID and the layout's sample
        /// name. A used one also gets the sample's parameter value or absolute sample name, the
        /// measured value, and a bracketed plate-shape parameter when such a table exists.
        /// </summary>
        public string GetPlatePositionDescription(int zContainerIndex, int zMatrixIndex, int zPosition)
        {
            var position = Layout.CurrentLayout.GetLayoutPosition(zContainerIndex, zPosition);
            var text = $@"{Layout.CurrentLayout
                .GetPositionId((uint) zPosition + 1)} ";

            if (!position.IsUsed)
            {
                return $"{text}{Layout.CurrentLayout.SampleName(position)}";
            }

            // Only transform parameter sections are searched, and the first table whose sample ID
            // types include the position's type supplies the sample value.
            var tables = Sections.OfType<TransformParameterSection>().Select(s => s.Details).ToList();
            var index =
                Layout.CurrentLayout
                    .GetAbsoluteZGroupIndex(zContainerIndex, position);

            var zTypeId = position.TypeId;
            // The sample is identified by type and the 1-based absolute group index, so group
            // index 2 becomes sample 3.
            var zZ = index + 1;
            var defaultSample = new SampleInfo(zTypeId, zZ, null);

            var tableByType = tables.FirstOrDefault(t => t.GetSampleIdsTypes().Contains(zTypeId));

            var tableRowIndex = FindSampleIndex(tableByType, defaultSample);

            // When no table row matches (index -1), the layout's absolute sample name is shown
            // instead.
            text = $"{text}{(tableRowIndex > -1 ? GetFormattedParameterValue(tableByType, tableRowIndex) : Layout.CurrentLayout.GetAbsoluteSampleName(zContainerIndex, position))} {FormatPositionValue(zContainerIndex, zMatrixIndex, zPosition)}";

            var paramTable = tables.FirstOrDefault(p => p.Type?.HasFlag(assaySectionParamTableDataType.PlateShapeEnabled) == true);

            if (paramTable != null)
            {
                // A table whose type is exactly PlateShapeEnabled is read by the position's rank
                // within its type and group. A table carrying further flags is read by the
                // absolute group index.
                var parametersSampleRecord = paramTable.Type == assaySectionParamTableDataType.PlateShapeEnabled
                    ? GetPositionParameterValue(paramTable, index, zContainerIndex, zPosition)
                    : GetFormattedParameterValue(paramTable, index);

                // An empty value adds nothing, so positions without a parameter keep the short
                // label.
                if (!string.IsNullOrEmpty(parametersSampleRecord))
                {
                    text +=
                        $@" ({paramTable.GetTableValueName()}: {parametersSampleRecord})";
                }
            }

            return text;
        }

        /// <summary>
        /// Returns -1 when the sample's type is not among the hub's Parameters sample ID types.
        /// Otherwise it builds the table's sample list over the current layout and measurements and
        /// returns the index of the first entry that is the same sample.
        /// </summary>
        private int FindSampleIndex(ParamTableDetails parametersSampleTable, SampleInfo info)
        {
            if (!Parameters.GetSampleIdsTypes().Contains(info.TypeId))
            {
                return -1;
            }

            var items = new SampleSchemaBuilder(parametersSampleTable)
                .Build(CreateSampleDataContext());

            return items.IndexOf(i => i.SameSample(info));
        }

        private SampleDataContext CreateSampleDataContext()
        {
            return new SampleDataContext(
                Layout.CurrentLayout,
                Layout.ActiveContainerCollection,
                Measurements);
        }

        /// <summary>
        /// Shows "-" when the matrix is not a one-dimensional double matrix or holds no value at
        /// this position. Otherwise the first value goes to DecimalPlaces with 4 places in the
        /// current culture.
        /// </summary>
        private string FormatPositionValue(int zContainerIndex, int zMatrixIndex, int zPosition)
        {
            var matrix = Layout.ActiveContainerCollection[zContainerIndex][zMatrixIndex] as Matrix1D<double>;
            if (matrix == null || !matrix[zPosition].Any())
            {
                return @"-";
            }

            return matrix[zPosition][0].Value.DecimalPlaces(4, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Picks the parameter value by the position's rank among positions that share its type ID
        /// and group. If positions 3, 7 and 9 share type and group, position 7 has rank 1 and reads
        /// element 1 of the table data. Returns an empty string when no group contains the
        /// position.
        /// </summary>
        private string GetPositionParameterValue(ParamTableDetails paramTable, int zDimIndex, int zContainerIndex, int zPosition)
        {
            var tds = GetTransformParameterDataById(paramTable.Id);

            var items = Layout.CurrentLayout.GetCorrespondingContainer(zContainerIndex)
                                       .IndexedPositions()
                                       .GroupBy(p => new { Dim1Index = p.TypeId, Dim2Index = p.Group })
                                       .FirstOrDefault(g => g.Any(p => p.Index == zPosition));

            var xDimIndex = items?.IndexOf(item => item.Index == zPosition);

            if (!xDimIndex.HasValue)
            {
                return string.Empty;
            }

            // ElementAtOrDefault yields null past the end of the data, and FormatNumericString
            // then returns that null unchanged.
            var sample = tds.Data.ElementAtOrDefault(xDimIndex.Value);

            return FormatNumericString(sample);
        }

        private string GetFormattedParameterValue(ParamTableDetails paramTable, int zDimIndex)
        {
            var sample = GetTransformParameterDataById(paramTable.Id).Data.ElementAtOrDefault(zDimIndex);

            return FormatNumericString(sample);
        }

        /// <summary>
        /// Reformats a number written in invariant culture for the current culture, using the
        /// general format. Text that does not parse is returned as is. For example, "2.50" becomes
        /// 2.5 under an English culture and 2,5 under a German one.
        /// </summary>
        private string FormatNumericString(string value)
        {
            var isParseSuccessful =
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double result);

            if (!isParseSuccessful)
            {
                return value;
            }

            return result.ToString("g", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Yields entries lazily, so each value is read only as the caller enumerates. The order is
        /// container count, first container ID, the run's user-data fields, then the protocol name.
        /// </summary>
        public IEnumerable<NormeRex.PlugIns.ImportMethod.MetaData> GetMetaData()
        {
            yield return new NormeRex.PlugIns.ImportMethod.MetaData(MetaDataNames.NumberOfContainers, Layout.ContainerCount.ToString());
            // The first ID as GetContainerIDs gives it: the saved one, else the container name with its number.
            yield return new NormeRex.PlugIns.ImportMethod.MetaData(MetaDataNames.FirstContainerID, GetContainerIDs().FirstOrDefault());

            yield return GetRunDetailsMetadata(x => x.Assay.UserData.AssayX,
                    x => new NormeRex.PlugIns.ImportMethod.MetaData(MetaDataNames.AssayX, x));
            yield return GetRunDetailsMetadata(x => x.Assay.UserData.AssayY,
                    x => new NormeRex.PlugIns.ImportMethod.MetaData(MetaDataNames.AssayY, x));
            yield return GetRunDetailsMetadata(x => x.Assay.UserData.AssayZ,
                    x => new NormeRex.PlugIns.ImportMethod.MetaData(MetaDataNames.AssayZ, x));
            yield return GetRunDetailsMetadata(x => x.Assay.UserData.BatchCode,
                    x => new NormeRex.PlugIns.ImportMethod.MetaData(MetaDataNames.BatchCode, x));
            yield return GetRunDetailsMetadata(x => x.Assay.UserData.BatchExpirationDate,
                    x => new NormeRex.PlugIns.ImportMethod.MetaData(MetaDataNames.BatchExpirationDate, x));
            yield return GetRunDetailsMetadata(x => x.Assay.UserData.BatchLotNumber,
                    x => new NormeRex.PlugIns.ImportMethod.MetaData(MetaDataNames.BatchLotNumber, x));
            yield return GetRunDetailsMetadata(x => x.Assay.UserData.BatchGroup,
                    x => new NormeRex.PlugIns.ImportMethod.MetaData(MetaDataNames.BatchGroup, x));
            yield return GetRunDetailsMetadata(x => x.Assay.UserData.BatchName,
                    x => new NormeRex.PlugIns.ImportMethod.MetaData(MetaDataNames.BatchName, x));
            yield return GetRunDetailsMetadata(x => x.Assay.UserData.BatchSource,
                    x => new NormeRex.PlugIns.ImportMethod.MetaData(MetaDataNames.BatchSource, x));
            yield return GetRunDetailsMetadata(x => x.Assay.UserData.StudyCode,
                    x => new NormeRex.PlugIns.ImportMethod.MetaData(MetaDataNames.StudyCode, x));

            yield return new NormeRex.PlugIns.ImportMethod.MetaData(MetaDataNames.ProtocolName, Package.ProtocolName);
        }

        public string[] GetContainerIDs()
        {
            // The format passed to ExecuteSmartDataResize is the single-container name followed by
            // a literal {0} placeholder, and the array is sized to the number of active
            // containers.
            var oneName = ContainerNamingHelper.GetOneContainerName(Measurements.UsePlexContainers, Measurements.IsRack);
            // A missing run, assay, user data or ID list gives an empty list rather than null.
            IEnumerable<string> rawContainerIds = RunDetails?
                .Assay?
                .UserData?
                .ContainerIDs?
                .Select(i => i.Name);

            return (rawContainerIds ?? Enumerable.Empty<string>()).ToArray()
                .ExecuteSmartDataResize($"{oneName} {{0}}", Layout.ActiveContainerCollection.Count);
        }

        public bool GetIsPluginMTA()
        {
            return MTAHelper.GetIsPluginMTA(ConfigXml);
        }

        public MatrixTransformAnalysis GetMTAConfig()
        {
            return MTAHelper.GetMTAConfig(ConfigXml);
        }

        /// <summary>
        /// The index is 1-based. Zero or less gives null, 1 reads Transform[0], and an index beyond
        /// the array length gives null, as does an assay without an MTA configuration. This reads
        /// the assay's configuration, not ConfigXml.
        /// </summary>
        public ClassName? GetMTATransformClassName(int uTransformIndex)
        {
            if (uTransformIndex <= 0)
            {
                return null;
            }

            var makConfigurationMTA = Assay.GetMTAConfiguration();

            if (makConfigurationMTA != null)
            {
                if (makConfigurationMTA.Transforms.Transform.Length >= uTransformIndex)
                {
                    return makConfigurationMTA.Transforms.Transform[uTransformIndex - 1].ClassName;
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the same 1-based indexing as GetMTATransformClassName. It returns null unless
        /// ConfigXml marks the MTA as a plugin, and it reads the configuration through MTAHelper.
        /// </summary>
        public Transform GetMTATransform(int uTransformIndex)
        {
            if (uTransformIndex <= 0)
            {
                return null;
            }

            if (!GetIsPluginMTA())
            {
                return null;
            }

            var makConfigurationMTA = GetMTAConfig();

            if (makConfigurationMTA.Transforms.Transform.Length < uTransformIndex)
            {
                return null;
            }

            return makConfigurationMTA.Transforms.Transform[uTransformIndex - 1];
        }

        public Dictionary<string, string> GetTweakSources()
        {
            // Tweaks saved in the run details win over the config sections (each combo on its first
            // option, as the combo starts). An empty saved list
            // still wins, since only null falls through. In either source a duplicate key makes
            // ToDictionary throw.
            return RunDetails?
                       .Assay?
                       .UserData?
                       .Tweaks?
                       .ToDictionary(t => t.Name, t => t.Value) ??
                   configSections
                       .OfType<TweakComboSection>()
                       .SelectMany(t => t.Combos)
                       .ToDictionary(d => d.Id, d => d.Options[0]);
        }

        /// <summary>
        /// Throws when runDetails or its assay user data is missing. A layout absent from the run
        /// is rebuilt from the user data. Missing measurements are rebuilt only when the hub has
        /// measurement matrices.
        /// </summary>
        public void ApplyRunDetails(AssayRunDetails runDetails, bool suppressPersistence = false)
        {
            if (runDetails == null)
            {
                throw new ArgumentNullException(nameof(runDetails));
            }

            if (runDetails.Assay?.UserData == null)
            {
                throw new ArgumentException(@"AssayRunDetails data is incomplete.");
            }

            var details = runDetails.Assay.UserData;

            var runDetailsLayout = runDetails.Layout;
            if (runDetailsLayout == null)
            {
                LoadLayout(details.Layout, out runDetailsLayout);
            }

            var runContainers = runDetails.Containers;
            if (runContainers == null && Measurements.Matrices.Length != 0)
            {
                LoadMeasurements(details, runDetailsLayout, out runContainers);
            }

            var allMetaData = GetMetaData(details);

            var fieldContainers = runDetails.FieldContainers;
            if (fieldContainers == null && Measurements.FieldMatrices.Length != 0)
            {
                // Field measurements are sized to the run containers' position count, or -1 when
                // there are no run containers.
                LoadFieldMeasurements(details, runDetailsLayout, out fieldContainers, runContainers?.NumPositions ?? -1);
            }

            // This writes into the caller's object before the copy is taken, so both carry the
            // protocol name.
            if (runDetails.Assay.ProtocolOriginalFileName == null || Package.IsOpenedAsProtocol)
            {
                runDetails.Assay.ProtocolOriginalFileName = Package.ProtocolName;
            }

            // RunDetails is set before the updates because the flagged-point lookup,
            // GetContainerIDs and GetTweakSources below read it.
            RunDetails = runDetails.CreateCopy();

            try
            {
                // hasPendingChanges holds suppressPersistence only while the updates run; the
                // finally block clears it even when one of them throws.
                hasPendingChanges = suppressPersistence;

                // Containers go in before the layout, flagged positions and measurements. Flagged
                // points are populated only after UpdateMeasurements.
                Layout.UpdatePlateContainer(runContainers, false, allMetaData, true);

                if (fieldContainers != null)
                {
                    Layout.UpdateFieldContainerOutput(fieldContainers);
                }

                Layout.UpdateCurrentLayout(runDetailsLayout);
                Layout.PopulateFlaggedPositions(GetFlaggedPositions());

                UpdateMeasurements(true);

                Layout.PopulateFlaggedPoints(RunDetails?.GetFlaggedPointsReferences() ?? Enumerable.Empty<DataPointReference>());
                SetCachedContainerCaptions();

                // runDetails is used here, not RunDetails, because RunDetails is a copy. If
                // runDetails.Containers was null and there are no measurement matrices,
                // runContainers stays null and -1 is passed as the position count.
                LoadTableData(runDetails, runContainers, runDetailsLayout.ToLayoutSequence(runContainers?.NumPositions ?? -1));
                RestoreContainerIds();
                RestoreTweakSources();
                var success = PushCurrentVersionSettings(false, false);
            }
            finally
            {
                hasPendingChanges = false;
            }
        }

        /// <summary>
        /// Recomputes the tweaks from the newly stored RunDetails and raises the change with them.
        /// </summary>
        private void RestoreTweakSources()
        {
            RaiseTweakSourcesChanged(GetTweakSources());
        }

        /// <summary>
        /// Raises the container IDs recomputed from the newly stored RunDetails.
        /// </summary>
        private void RestoreContainerIds()
        {
            RaiseContainerIdsChanged(GetContainerIDs());
        }

        /// <summary>
        /// Builds the sample context from the given layout and containers rather than the hub's
        /// current ones. After loading each transform parameter header it raises a change with the
        /// stored data, marked true.
        /// </summary>
        private void LoadTableData(AssayRunDetails runDetails, Containers<double> containers, NormeRex.Data.Layout.LayoutDetails.Layout layout)
        {
            EnsureTableDataBuilder();

            var sampleDataContext = new SampleDataContext(
                layout,
                containers,
                Measurements);

            var tableDataReader = new TableDataReader(runDetails);

            foreach (var transformParameter in GetTransformParameterHeaders())
            {
                LoadParameterTable(transformParameter, tableDataReader, sampleDataContext);
                RaiseTransformParameterDataChanged(transformParameter, headerDataById[transformParameter.Id], true);
            }
        }

        /// <summary>
        /// Creates the builder on first use; LoadParameterTable needs it set before it builds table
        /// data.
        /// </summary>
        private void EnsureTableDataBuilder()
        {
            if (TableDataBuilder == null)
            {
                TableDataBuilder = new TableDataBuilder();
            }
        }

        /// <summary>
        /// First stores the values read from the run for this header. For a parameter table, those
        /// values are rebuilt against the samples and replace the stored data, along with the built
        /// color and name. Other headers keep the raw values.
        /// </summary>
        private void LoadParameterTable(
            ITransformParameterHeader transformParameter,
            TableDataReader tableDataReader,
            SampleDataContext sampleDataContext)
        {
            var id = transformParameter.Id;
            var values = tableDataReader.Read(transformParameter);

            headerDataById.SetUnescapedData(id, values);

            var table = transformParameter as ParamTableDetails;
            if (table == null)
            {
                return;
            }

            var temporaryParamTableData = TableDataBuilder.Build(sampleDataContext, table, values);

            headerDataById.SetUnescapedData(id, temporaryParamTableData.Values);
            headerDataById.SetColor(id, temporaryParamTableData.Color);

            headerDataById.SetName(id, temporaryParamTableData.Name);
        }
    }
}
