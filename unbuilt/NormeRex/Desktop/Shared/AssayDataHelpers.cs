/*
 * Loads an assay's configuration from its definition plus the layout data files its package
 * protocol lists, and builds the initial run record for a new assay from that configuration.
 * LoadConfigParameters keeps the text of the first raw-data file and the first field-data file as
 * defaults. InitializeDefaultRunDetails parses those defaults into containers, builds one
 * parameter table per transform-parameter header, chooses between a generated layout sequence and
 * the configured user layout, and finally stamps the current date, time and decimal separator.
 * When default raw data exists, its position count sizes the field-data parse, the layout sequence
 * and the trans-flag tables, so they all agree on one well count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NormeRex.AssayPackageManager;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using NormeRex.Desktop.RackLayoutEditor;

namespace NormeRex.Desktop.Shared
{
    /// <summary>
    /// General functions to works with assay data used within all platforms 
    /// </summary>
    public static class AssayDataHelpers
    {
        /// <summary>
        /// Initialize a default <see cref="AssayRunDetails"/> structure for a new assay starting from its configuration parameters.
        /// </summary>
        /// <param name="parameters">Configuration parameters to setup the data</param>
        /// <param name="measurements">Supported measurements for this kind of assay</param>
        /// <param name="headers">The headers used by the parameter layouts if any.</param>
        /// <param name="transformParameters">An output dictionary containing all the offset values for each transform-parameter set.</param>
        /// <returns>An <see cref="AssayRunDetails"/> structure containing all data for a new empty assay of this type and experiment structure</returns>
        public static AssayRunDetails InitializeDefaultRunDetails(ConfigParameters parameters, SupportedMeasurements measurements, IEnumerable<ITransformParameterHeader> headers, out Dictionary<ITransformParameterHeader, string[]> transformParameters)
        {
            Containers<double> pmcDefaultRawData;
            FieldContainers pmcDefaultFieldData;

            // Only the first configured user layout (index 0) is used, converted to a base layout
            // for parsing and sequencing.
            BaseLayout baseLayout = parameters.LayoutDetails.GetUserLayout(0).ToLayoutDetailsBase(0);
            bool isMultipleStrip = false;
            bool isSingleStrip = false;
            // A LayoutDetails.Layout counts as multiple-strip only when the configuration allows
            // multiple containers and the layout itself is multiple; any other BaseLayout type is
            // treated as single strip.
            if (baseLayout is NormeRex.Data.Layout.LayoutDetails.Layout)
            {
                isMultipleStrip = parameters.IsMultipleContainerModeAllowed && ((Data.Layout.LayoutDetails.Layout)baseLayout).IsMultiple;
            }
            else
            {
                isSingleStrip = true;
            }

            pmcDefaultRawData = null;

            // Stays null when there is no default raw data, so the run record then carries no
            // RawData section.
            var data = ((AssayRunDetailsAssayUserDataRawData)null);
            if (!string.IsNullOrEmpty(parameters.DefaultRawData))
            {
                // The parsed containers are kept because later steps reuse them: the field data
                // parse and the layout sequence take their position count from them, and
                // BuildParameterTable uses them for trans-flag tables.
                pmcDefaultRawData = PmcExtensions.Parse(parameters.DefaultRawData, measurements, baseLayout, null, false, false);

                // Contents holds the parsed data re-formatted against the measurements rather than
                // the original text, and NumPlates is the number of parsed containers.
                data = new AssayRunDetailsAssayUserDataRawData
                {
                    IsGridMode = true,
                    Contents = new AssayRunDetailsAssayUserDataRawDataContents
                    {
                        Value = pmcDefaultRawData.Format(measurements)
                    },
                    MatrixNames = PackMatrixNames(pmcDefaultRawData, measurements),
                    NumPlates = pmcDefaultRawData.Count
                };
            }

            pmcDefaultFieldData = null;

            AssayRunDetailsAssayUserDataFieldData fielddata = null;

            if (!string.IsNullOrEmpty(parameters.DefaultFieldData))
            {
                // The expected position count comes from the raw data, or is -1 when no default
                // raw data was parsed.
                pmcDefaultFieldData = PmcFieldDataParser.Parse(parameters.DefaultFieldData, measurements, pmcDefaultRawData?.NumPositions ?? -1);

                // Unlike raw data, the original field-data text is stored unchanged, and matrix
                // ids come from the zero-based index plus one, so two matrix names give ids "Field
                // 1" and "Field 2".
                fielddata = new AssayRunDetailsAssayUserDataFieldData
                {
                    Contents = new AssayRunDetailsAssayUserDataFieldDataContents
                    {
                        Value = parameters.DefaultFieldData
                    },
                    MatrixNames = pmcDefaultFieldData.NamesOfMatrices.Select((m, i) => new AssayRunDetailsAssayUserDataFieldDataMatrix
                    {
                        Id = string.Format("Field {0}", i + 1), Name = m
                    }).ToArray()
                };
            }

            // Each header is mapped to its own table; ToDictionary throws if the same header
            // appears twice.
            transformParameters = headers.ToDictionary(h => h, h => BuildParameterTable(h, baseLayout, pmcDefaultRawData, measurements));
            // The sequence is sized by the number of positions in the default raw data, else by
            // the measurements' well count, so the layout sequence and the parameter tables built
            // above share one well count.
            UserLayoutType layoutSequence = baseLayout.ToUserLayoutTypeSequence(pmcDefaultRawData?.NumPositions ?? measurements.GetNumWells());

            // Headers that have a TransNum feed both ArrayTransNums (joined with commas, so
            // TransNums 3 and 5 give "3,5") and TableData, while headers without one become
            // Properties keyed by the header Id. Both lists enumerate the same unmodified
            // dictionary, so each ArrayTransNums entry lines up with the TableData entry at the
            // same position.
            var assayRunDetails = new AssayRunDetailsExtended
            {
                Assay = new AssayRunDetailsAssay
                {
                    ArrayTransNums = string.Join(",", transformParameters.Where(p => p.Key.TransNum.HasValue).Select(p => p.Key.TransNum.Value)),

                    UserData = new AssayRunDetailsAssayUserData
                    {
                        FieldData = fielddata,
                        RawData = data,
                        Layout = new AssayRunDetailsAssayUserDataLayout()
                        {
                            Type = AssayRunDetailsAssayUserDataLayoutType.user,
                            Data = isMultipleStrip || isSingleStrip ? "" : parameters.LayoutDetails.GetCsvLayout(0),
                            IsMultiple = parameters.IsMultipleContainerModeAllowed,
                            IsMultipleSpecified = true,
                            UsersLayoutId = "1",
                            UserLayout = isMultipleStrip || isSingleStrip ? layoutSequence : parameters.LayoutDetails.GetUserLayout(0)
                        },
                        AnalysisOptions = new AssayRunDetailsAssayUserDataAnalysisOptions(),
                        TableData = transformParameters.Where(p => p.Key.TransNum.HasValue).Select(p => CsvFormatter.EscapeAndConvertToCsv(p.Value)).ToArray(),
                        Properties = transformParameters.Where(p => !p.Key.TransNum.HasValue).Select(p => new AssayRunDetailsAssayUserDataItem
                        {
                            Id = p.Key.Id,
                            Value = CsvFormatter.EscapeAndConvertToCsv(p.Value)
                        }).ToArray()
                    }
                },
                Containers = pmcDefaultRawData,
                Layout = baseLayout,
                FieldContainers = pmcDefaultFieldData
            };

            // The system information is stamped last, after the record is fully built.
            LoadSystemInformation(assayRunDetails);

            return assayRunDetails;
        }

        /// <summary>
        /// Pairs the i-th container matrix name, escaped, with the i-th measurement matrix id.
        /// measurements.Matrices must have at least NumMatrices entries, or the indexing throws.
        /// </summary>
        public static AssayRunDetailsAssayUserDataRawDataMatrix[] PackMatrixNames(Containers<double> containers, SupportedMeasurements measurements)
        {
            var matrixNames = new AssayRunDetailsAssayUserDataRawDataMatrix[containers.NumMatrices];
            for(int i = 0; i < containers.NumMatrices; i++)
            {
                matrixNames[i] = new AssayRunDetailsAssayUserDataRawDataMatrix
                {
                    Id = measurements.Matrices[i].Id,
                    Name = containers.NamesOfMatrices[i].EscapeDataString()
                };
            }
            return matrixNames;
        }

        /// <summary>
        /// Same pairing as the raw-data overload, but the ids come from the field matrices of the
        /// measurements.
        /// </summary>
        public static AssayRunDetailsAssayUserDataFieldDataMatrix[] PackMatrixNames(FieldContainers containers, SupportedMeasurements measurements)
        {
            var matrixNames = new AssayRunDetailsAssayUserDataFieldDataMatrix[containers.NumMatrices];
            for (int i = 0; i < containers.NumMatrices; i++)
            {
                matrixNames[i] = new AssayRunDetailsAssayUserDataFieldDataMatrix
                {
                    Id = measurements.FieldMatrices[i].Id,
                    Name = containers.NamesOfMatrices[i].EscapeDataString()
                };
            }
            return matrixNames;
        }

        /// <summary>
        /// The flag kinds are checked in a fixed order: TransFlags, then ParamFlags, then
        /// ParamLayout, and the first non-null one decides the table. A header with none of them
        /// yields an empty array. For TransFlags, the layout sequence length is the raw data's
        /// position count, or the measurements' well count when there is no raw data.
        /// </summary>
        private static string[] BuildParameterTable(ITransformParameterHeader header, BaseLayout baseLayout, Containers<double> containers, SupportedMeasurements measurements)
        {
            if (header.TransFlags != null)
            {
                return BuildTransFlagTable(header.TransFlags, baseLayout.ToLayoutSequence(containers?.NumPositions ?? measurements.GetNumWells()), containers, measurements.UsePlexContainers);
            }
            
            if (header.ParamFlags != null)
            {
                // ParamFlags yield a one-element table holding the flag data as an
                // invariant-culture string.
                return new string[] {header.ParamFlags.Data.ToString(CultureInfo.InvariantCulture)};
            }

            if (header.ParamLayout != null)
            {
                return BuildParamLayoutTable(header.ParamLayout, baseLayout, measurements);
            }

            return new string[0];
        }

        /// <summary>
        /// Always returns a one-element table holding formatted container data. In table mode,
        /// DefaultValues are parsed against param-layout measurements derived from the assay's
        /// width, height, plex and rack settings. Otherwise every well gets the single default
        /// value. For example, 96 wells with DefaultValue "1.5" and no DefaultValues give 96
        /// positions of 1.5. Outside table mode the value is 0.
        /// </summary>
        private static string[] BuildParamLayoutTable(ParamLayoutDetails parameter, BaseLayout baseLayout, SupportedMeasurements measurements)
        {
            Containers<double> containers = null;
            double singleValue = 0d;
            if (parameter.Mode == assaySectionParamLayoutMode.table)
            {
                if (!string.IsNullOrEmpty(parameter.DefaultValues))
                {
                    try
                    {
                        SupportedMeasurements useMeasurements = SupportedMeasurements.GetParamLayoutMeasurements(measurements.Width, measurements.Height, measurements.UsePlexContainers, measurements.IsRack);
                        containers = PmcExtensions.Parse(parameter.DefaultValues, useMeasurements, baseLayout, null, false, false);
                    }
                    catch (Exception ex)
                    {
                        // Any parse failure is rethrown as AssayDataInvalidException with the
                        // original exception as its inner exception.
                        throw new AssayDataInvalidException("Initial ParamLayout Default values could not be recognized.", ex);
                    }
                }

                // The single default value is parsed culture-neutral, like DefaultValues. If
                // parsing fails, singleValue is left at 0.
                var hasDefaultValue = double.TryParse(parameter.DefaultValue, NumberStyles.Float, CultureInfo.InvariantCulture, out singleValue);
            }

            // Reached when not in table mode, when DefaultValues is empty, or when the parse
            // returned null; it builds a single container holding one matrix.
            if (containers == null)
            {
                int numWells = measurements.GetNumWells();
                containers = new Containers<double>(new Container<double>(new Matrix1D<double>(Enumerable.Repeat(singleValue, numWells).Select(d => new Position1D<double>(d)))));
            }

            // Formatting uses the assay's own measurements, not the param-layout measurements used
            // for parsing.
            var dataString = containers.Format(measurements);
            var table = new string[1];
            table[0] = dataString;
            return table;
        }

        private static string[] BuildTransFlagTable(ParamTableDetails flags, NormeRex.Data.Layout.LayoutDetails.Layout layout, Containers<double> containers, bool multiPlate)
        {
            // The row count is worked out from the flags, the layout, the containers and the
            // multi-plate setting, and the sequence is then built with exactly that many rows.
            int rowCount = ParamTableDetailsExtensions.GetCorrectNumRows(flags, layout, containers, multiPlate, 0);
            return ParamTableDetailsExtensions.BuildSequence(flags, rowCount);
        }

        /// <summary>
        /// Creates the System section if it is missing, then overwrites its date, time and
        /// separator on every call.
        /// </summary>
        private static void LoadSystemInformation(AssayRunDetails assayRunDetails)
        {
            if (assayRunDetails.System == null)
            {
                assayRunDetails.System = new AssayRunDetailsSystem();
            }

            // In a custom format, "/" is replaced by the current culture's date separator, so a
            // culture that uses dots produces dotted dates. The time uses a 24-hour clock.
            assayRunDetails.System.Date = DateTime.Today.ToString("dd/MM/yyyy");
            assayRunDetails.System.Time = DateTime.Now.ToString("HH:mm");
            // The current culture's decimal separator is recorded next to the date, so readers of
            // the record know which separator applies.
            assayRunDetails.System.DecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        }

        public static ConfigParameters LoadConfigParameters(assay root, IAssayPackageProtocol assayProtocol)
        {
            // ToList forces the lazy file reads to run here, once, before the configuration is
            // built.
            List<LayoutRawData> layoutRawDataCollection = GetLayoutRawData(assayProtocol).ToList();
            List<LayoutRawData> layoutFieldDataCollection = GetFieldLayoutRawData(assayProtocol).ToList();
            return LoadConfigParameters(root, layoutRawDataCollection, layoutFieldDataCollection);
        }

        /// <summary>
        /// ContainerName is always "Plate", even in rack mode. When a collection is empty, its
        /// default becomes "", which makes InitializeDefaultRunDetails skip parsing that kind of
        /// data. Only the first field-data entry is kept, while the whole raw-data collection is
        /// stored.
        /// </summary>
        public static ConfigParameters LoadConfigParameters(assay root, List<LayoutRawData> layoutRawDataCollection, List<LayoutRawData> layoutFieldDataCollection)
        {
            var configParameters = new ConfigParameters
            {
                Name = root.name,
                Version = root.version,
                ContainerName = "Plate"
            };

            configParameters.RackMode = root.Layouts.Type == assayLayoutsType.rack;
            configParameters.PluginAssembly = root.pluginAssembly;
            configParameters.PluginClass = root.pluginClass;
            configParameters.IsAnalysisChartAllowed = root.analysisChartControlSpecified && root.analysisChartControl;
            configParameters.IsMultipleContainerModeAllowed = root.multipleContainerSpecified && root.multipleContainer;
            configParameters.LayoutDetails = root.Layouts;
            configParameters.DefaultRawData = layoutRawDataCollection.Any() ? layoutRawDataCollection[0].Data : "";
            configParameters.DefaultFieldData = layoutFieldDataCollection.Any() ? layoutFieldDataCollection[0].Data : "";
            configParameters.LayoutRawDataCollection = layoutRawDataCollection;
            // The PDF engine falls back to pdfsharp when the definition does not specify one. Each
            // boolean option is true only when it is both specified and set.
            configParameters.PdfReportingEngine = root.pdfReportingEngineSpecified ? root.pdfReportingEngine : assayPdfReportingEngine.pdfsharp;
            configParameters.RequiesPro = root.requiresProSpecified && root.requiresPro;
            configParameters.AutoPrint = root.autoPrintSpecified && root.autoPrint;
            return configParameters;
        }

        /// <summary>
        /// Gets all layout raw data resources.
        /// </summary>
        /// <param name="protocol">The measurement protocol.</param>
        /// <returns>The collection of layout raw data.</returns>
        private static IEnumerable<LayoutRawData> GetLayoutRawData(IAssayPackageProtocol protocol)
        {
            // A null protocol yields nothing. The method is a lazy iterator, so the files are
            // opened only as the result is enumerated.
            if (protocol != null && protocol.LayoutRawData.Any())
            {
                foreach (string filePath in protocol.LayoutRawData)
                {
                    // Alternate separators are normalized, so "a/b.txt" becomes "a\b.txt" on
                    // Windows. A null entry becomes an empty path, which File.Exists rejects.
                    string path = filePath == null ? string.Empty : filePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

                    // Files that do not exist are skipped silently, so the result can be shorter
                    // than the protocol's list.
                    if (File.Exists(path))
                    {
                        string layoutRawData = null;
                        using (StreamReader reader = new StreamReader(path))
                        {
                            // StreamReader detects a byte-order mark and otherwise reads the file
                            // as UTF-8.
                            layoutRawData = reader.ReadToEnd();
                        }
                        yield return new LayoutRawData(path, layoutRawData);
                    }
                }
            }
        }

        /// <summary>
        /// Gets all field layout raw data resources.
        /// </summary>
        /// <param name="protocol">The measurement protocol.</param>
        /// <returns>The collection of layout field data.</returns>
        private static IEnumerable<LayoutRawData> GetFieldLayoutRawData(IAssayPackageProtocol protocol)
        {
            // Mirrors GetLayoutRawData, but reads the protocol's field-data file list, with the
            // same null, separator and missing-file handling.
            if (protocol != null && protocol.LayoutFieldData.Any())
            {
                foreach (string filePath in protocol.LayoutFieldData)
                {
                    string path = filePath == null ? string.Empty : filePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

                    if (File.Exists(path))
                    {
                        string layoutRawFieldData = null;
                        using (StreamReader reader = new StreamReader(path))
                        {
                            layoutRawFieldData = reader.ReadToEnd();
                        }
                        yield return new LayoutRawData(path, layoutRawFieldData);
                    }
                }
            }
        }
    }
}
