/*
 * Builds a MatrixTransformAnalysis from the assay's MTA configuration and fills in values taken
 * from the assay's Transform sections and from the run details. BuildMatrixTransformAnalysis first
 * builds two lookups: entries keyed by transform number (MapAssayTransforms) and entries keyed by
 * parameter id (MapAssaySections). It then attaches settings objects to the numbered transforms
 * and writes the id-keyed values into the configuration by XPath. Run-detail properties and table
 * data replace the section defaults before anything is applied. Count or id mismatches raise
 * MatrixTransformException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using NormeRex.Data;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace Helpers
{
    internal class TransformConfigurator
    {
        /// <summary>
        /// The assay supplies the MTA configuration and the section definitions, and the run
        /// details supply values that replace section defaults.
        /// </summary>
        private readonly assay _assay;
        private readonly AssayRunDetails _assayRunDetails;

        public TransformConfigurator(assay assay, AssayRunDetails assayRunDetails)
        {
            _assay = assay;
            _assayRunDetails = assayRunDetails;
        }

        private assay Assay
        {
            get { return _assay; }
        }

        private AssayRunDetails AssayRunDetails
        {
            get { return _assayRunDetails; }
        }

        public MatrixTransformAnalysis BuildMatrixTransformAnalysis()
        {
            // An empty configuration, or one with no transforms, is returned without consulting
            // the sections or run details.
            var mta = Assay.GetMTAConfiguration();

            if (mta is null
                || mta.Transforms?.Transform is null
                || !mta.Transforms.Transform.Any())
            {
                // In this case we don't need to map anything
                return mta;
            }

            // Both lookups are built before any transform is changed, so a count or id error from
            // either one aborts the build before the configuration is modified.
            var transformsMap = MapAssayTransforms();
            var assaySectionsMap = MapAssaySections();

            // Map arrayTransNums and arrayTableData
            foreach (var transformMap in transformsMap)
            {
                // Keys are one-based transform numbers, and -1 never reaches this map because only
                // entries with a specified TransNum are added.
                if (transformMap.Key != 0 && transformMap.Value is not null) // Zero is not valid key, because it is Transform Index starting from 1
                {
                    // For example, TransNum 3 selects Transform[2]. Numbers beyond the transform
                    // array are skipped silently.
                    var transformIndex = transformMap.Key - 1;
                    if (transformIndex >= 0 && transformIndex < mta.Transforms.Transform.Length)
                    {
                        var transform = mta.Transforms.Transform[transformIndex];

                        // A null result leaves the transform's existing settings untouched. A
                        // non-null result replaces only the Item, creating the Settings wrapper if
                        // it is missing.
                        var settings = GetTransformSettings(transform, transformMap.Value);

                        if (settings is not null)
                        {
                            transform.Settings ??= new();
                            transform.Settings.Item = settings;
                        }
                    }
                }
            }

            // Map assaySections
            foreach (var assaySection in assaySectionsMap)
            {
                // Entries with TransNum 0 are skipped. Entries without a specified TransNum carry
                // -1, so they pass this check and are still written.
                if (assaySection.Value.TransNum != 0)
                {
                    // Each call re-serializes the whole analysis and replaces mta with a freshly
                    // deserialized instance. Settings assigned in the first loop therefore survive
                    // only in the form the XML serializer round-trips.
                    MapPropertyByXPath(ref mta, assaySection.Value.MtaXPath, assaySection.Value.Value);
                }
            }

            return mta;
        }

        private void MapPropertyByXPath(
            ref MatrixTransformAnalysis matrixTransformAnalysis,
            string mtaXPath,
            string value)
        {
            // The object is round-tripped through XML so that an arbitrary XPath from the section
            // data can address any serialized property.
            var xml = ModelSerializer.SerializeToString(matrixTransformAnalysis);
            var xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(xml);

            var navigator = xmlDocument.CreateNavigator();

            if (navigator.NameTable is not null)
            {
                var nsmgr = new XmlNamespaceManager(navigator.NameTable);
                // MtaXPath expressions must use the tns prefix to match elements in the analysis
                // namespace. Unprefixed names will not match namespaced elements.
                nsmgr.AddNamespace("tns", "http://www.normerex.com/matrixtransformanalysis");

                var iterator = navigator.Select(mtaXPath, nsmgr);

                // Every matched node receives the same value. An XPath that matches nothing leaves
                // the document unchanged and raises no error.
                while (iterator.MoveNext())
                {
                    iterator.Current.SetValue(value);
                }
            }
            else
            {
                // Reached only when the navigator has no name table, since the namespace manager
                // needs one.
                throw new MatrixTransformException(
                    $"Cannot update transform property with specified MtaXPath '{mtaXPath}'", null);
            }

            xml = xmlDocument.OuterXml;
            // Because the parameter is passed by ref, the caller's variable now points to the
            // deserialized copy.
            matrixTransformAnalysis = ModelSerializer.DeserializeString<MatrixTransformAnalysis>(xml);
        }

        private Dictionary<string, TransformEntry> MapAssaySections()
        {
            // Only Transform sections contribute, which is the same filter MapAssayTransforms
            // uses.
            var assaySectionIDFilter = new[]
            {
                assaySectionID.Transform,
            };

            var sections = Assay.sections
                .Where(p => assaySectionIDFilter.Contains(p.id))
                .ToList();

            if (!sections.Any())
            {
                return new Dictionary<string, TransformEntry>();
            }

            var assaySectionsMap = new Dictionary<string, TransformEntry>();

            void AddSectionsMapFromParameters(assaySection assaySection)
            {
                assaySection.ParamEntry
                    ?.Where(param => !string.IsNullOrWhiteSpace(param.MtaXPath)) // Map only fields for which is defined MtaXPath
                    .ToList()
                    .ForEach(param =>
                    {
                        // Ids share one dictionary across all sections and with ParamTable ids, so
                        // a repeated id makes Add throw. Numeric data is formatted with the
                        // invariant culture so the XPath value does not depend on locale.
                        assaySectionsMap.Add(
                            param.id,
                            new TransformEntry(
                                param.TransNumSpecified ? param.TransNum : -1, // -1 is out of range of transNum indexes
                                param.MtaXPath,
                                param.Data.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                    });
            }

            void AddExtraDataMapFromParameterTable(assaySection assaySection)
            {
                if (!string.IsNullOrWhiteSpace(assaySection.ParamTable?.MtaXPath))
                {
                    var paramTable = assaySection.ParamTable;
                    // Table data is already a string and is stored unchanged. Only tables with a
                    // non-blank MtaXPath are included.
                    assaySectionsMap.Add(
                        paramTable.id,
                        new TransformEntry(
                            paramTable.TransNumSpecified
                                ? paramTable.TransNum
                                : -1, // -1 is out of range of transNum indexes
                            paramTable.MtaXPath,
                            paramTable.Data));
                }
            }

            foreach (var assaySection in sections)
            {
                AddSectionsMapFromParameters(assaySection);
                AddExtraDataMapFromParameterTable(assaySection);
            }

            var properties = AssayRunDetails?.Assay?.UserData?.Properties;
            if (properties != null)
            {
                // Every map entry needs at least one property. For example, 3 mapped ids with only
                // 2 properties throws, while extra properties are allowed.
                if (properties.Length < assaySectionsMap.Count)
                {
                    throw new MatrixTransformException(
                        $"The number of specified properties should be the same or greater as number of values. Expected: '{assaySectionsMap.Count}', actual: '{properties.Length}'", null);
                }

                foreach (var property in properties)
                {
                    // A null id throws even if every other property would match.
                    if (property.Id == null)
                    {
                        throw new MatrixTransformException("AssayRunDetails property item has no specified id", null);
                    }

                    // Properties whose id is not in the map are ignored. A matching property
                    // overwrites the section's default value.
                    if (assaySectionsMap.ContainsKey(property.Id))
                    {
                        assaySectionsMap[property.Id].Value = property.Value;
                    }
                }
            }

            return assaySectionsMap;
        }

        private Dictionary<int, TransformEntry> MapAssayTransforms()
        {
            var assaySectionIDFilter = new[]
            {
                assaySectionID.Transform
            };

            var sections = Assay.sections
                .Where(p => assaySectionIDFilter.Contains(p.id))
                .ToList();

            if (!sections.Any())
            {
                return new Dictionary<int, TransformEntry>();
            }

            var assayTransformsMap = new Dictionary<int, TransformEntry>();

            foreach (var assaySection in sections)
            {
                if (assaySection.ParamEntry != null)
                {
                    // Every section's entries are added to the same map; Add throws if two
                    // entries share a TransNum.
                    assaySection.ParamEntry
                        .Where(paramEntry => paramEntry.TransNumSpecified)
                        .ToList()
                        .ForEach(paramEntry => assayTransformsMap.Add(
                            paramEntry.TransNum,
                            new TransformEntry(
                                paramEntry.TransNum,
                                paramEntry.MtaXPath,
                                paramEntry.Data.ToString(System.Globalization.CultureInfo.InvariantCulture))));
                }

                if (assaySection.ParamTable is not null)
                {
                    var paramTable = assaySection.ParamTable;
                    // Only ParamTable entries carry a DataType. Plain ParamEntry entries never do,
                    // so they can only drive Factor transforms in GetTransformSettings.
                    if (paramTable.TransNumSpecified)
                    {
                        assayTransformsMap.Add(
                            paramTable.TransNum,
                            new TransformEntry(paramTable.TransNum, paramTable.MtaXPath, paramTable.Data, paramTable.DataType));
                    }   
                }
            }

            // Table data is applied only when ArrayTransNums is non-blank and the sections
            // produced at least one numbered entry. Otherwise the section defaults stand.
            if (!string.IsNullOrWhiteSpace(AssayRunDetails.Assay.ArrayTransNums) && assayTransformsMap.Any())
            {
                // ArrayTransNums is a comma-separated list of transform numbers parsed with the
                // invariant culture.
                var arrayTransNums = CsvFormatter.ReadCsvToInts(AssayRunDetails.Assay.ArrayTransNums, System.Globalization.CultureInfo.InvariantCulture).ToList();

                // The list and TableData must be the same length. For example, "4,7" requires
                // exactly two TableData items.
                if (arrayTransNums.Count != AssayRunDetails.Assay.UserData.TableData.Length)
                {
                    throw new MatrixTransformException(
                        $"The number of Transforms should be the same as number of TableData. Expected: '{arrayTransNums.Count}', actual: '{AssayRunDetails.Assay.UserData.TableData.Length}'.", null);
                }

                foreach (var arrayTransNum in arrayTransNums)
                {
                    // A number's position in the list selects its TableData item. For "4,7",
                    // transform 4 takes TableData[0] and transform 7 takes TableData[1].
                    var arrayIndex = arrayTransNums.IndexOf(arrayTransNum);
                    if (arrayIndex >= AssayRunDetails.Assay.UserData.TableData.Length)
                    {
                        throw new MatrixTransformException($"The TableData does not contain data with index '{arrayIndex}'.", null);
                    }

                    if (!assayTransformsMap.ContainsKey(arrayTransNum))
                    {
                        // A transform number with no section entry gets an entry with no XPath and
                        // no data type, so later it can only fill a Factor transform's
                        // factor.
                        assayTransformsMap.Add(arrayTransNum, new TransformEntry(arrayTransNum, null, null));
                    }

                    // Table data always wins over the section default for the same transform
                    // number.
                    assayTransformsMap[arrayTransNum].Value = AssayRunDetails.Assay.UserData.TableData[arrayIndex];
                }
            }

            return assayTransformsMap;
        }

        private object GetTransformSettings(Transform transform, TransformEntry assayTransformsMap)
        {
            // Transform classes not listed here fall through to a null result, which leaves their
            // settings unchanged.
            switch (transform.ClassName)
            {
                case ClassName.Factor:
                {
                    // A Factor transform always gets new settings, even when Value is null, and
                    // any earlier settings are discarded.
                    return new TransformSettingsFactor
                    {
                        Value = assayTransformsMap.Value,
                    };
                }
                case ClassName.StandardCurveFit:
                {
                    // A by-plex (multiplex) assay throws here. The exception is not caught, so the
                    // whole build fails rather than just this transform being skipped.
                    if (Assay.containerSampleHandlingSpecified &&
                        Assay.containerSampleHandling == assayContainerSampleHandling.ByPlex)
                    {
                        throw new NotSupportedException(
                            $"Can not apply concentration settings from the section to StandardCurveFit transform because it is not applicable for Multiplex assay");
                    }

                    // The existing Item must be a StandardCurveFitSettings or null; any other type
                    // makes the cast throw.
                    var standardCurveFitSettings = (StandardCurveFitSettings)transform.Settings?.Item;
                    // Concentrations are replaced only when the table holds standard concentrations. Otherwise the
                    // current settings are returned unchanged.
                    if (assayTransformsMap.DataType != assaySectionParamTableDataType.StandardConcs)
                    {
                        return standardCurveFitSettings;
                    }

                    if (standardCurveFitSettings is not null)
                    {
                        // Concentrations are set on the object returned by CopyReflectionObject,
                        // not on the settings item currently attached to the transform.
                        var newStandardCurveFitSettings = ModelExtensions.CopyReflectionObject(standardCurveFitSettings);
                        newStandardCurveFitSettings.Concentrations = assayTransformsMap.Value;
                        return newStandardCurveFitSettings;
                    }
                    // With no existing settings to base the change on, the method returns null and
                    // the transform keeps no new settings.
                    break;
                }
                case ClassName.DilutionFactors:
                {
                    var transformSettingsDilutionFactors = (TransformSettingsDilutionFactors)transform.Settings?.Item;
                    // Dilution factors are replaced only for a dilution factors table, and the
                    // existing dilution Types are kept.
                    if (assayTransformsMap.DataType != assaySectionParamTableDataType.DilutionFactors)
                    {
                        return transformSettingsDilutionFactors;
                    }

                    if (transformSettingsDilutionFactors is not null)
                    {
                        // The existing Types reference is carried over and only Factors is
                        // replaced with the table value.
                        return new TransformSettingsDilutionFactors
                        {
                            Types = transformSettingsDilutionFactors.Types,
                            Factors = assayTransformsMap.Value
                        };
                    }
                    // As with the standard curve, missing existing settings yield null and the
                    // transform is left as it was.
                    break;
                }
            }

            return default;
        }

        /// <summary>
        /// Holds one mapped value along with its transform number, target XPath and optional table
        /// data type. Only Value can change after construction, so run-detail properties and table
        /// data can replace section defaults in place.
        /// </summary>
        private class TransformEntry
        {
            private readonly assaySectionParamTableDataType? _dataType;
            private readonly string _mtaXPath;
            private string _value;
            private readonly int _transNum;

            /// <summary>
            /// dataType stays null for ParamEntry values and for transform numbers added only from
            /// ArrayTransNums.
            /// </summary>
            public TransformEntry(int transNum, string mtaXPath, string value, assaySectionParamTableDataType? dataType = default)
            {
                _mtaXPath = mtaXPath;
                Value = value;
                _transNum = transNum;
                _dataType = dataType;
            }

            public assaySectionParamTableDataType? DataType => _dataType;

            public string MtaXPath
            {
                get { return _mtaXPath; }
            }

            public string Value
            {
                get { return _value; }
                set { _value = value; }
            }

            public int TransNum
            {
                get { return _transNum; }
            }
        }
    }
}
