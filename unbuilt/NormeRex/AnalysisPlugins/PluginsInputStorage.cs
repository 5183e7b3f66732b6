namespace NormeRex.AnalysisPlugins
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.XPath;

    using NormeRex.Data;
    using NormeRex.Data.Persistence;
    using NormeRex.Data.Xml;

    /// <summary>
    /// Storage for input data of analysis plugins (external analysers).
    /// It is used to handle next input: assayXml from AssayRun, FieldData, LayoutData and matrix transformation analysis settings.
    /// The input data is newly updated by any changes that appear during different runs of data analysis performing process.
    /// For generation external analysers reports the class provides the resulting data representation.
    /// </summary>
    public class PluginsInputStorage : IDisposable
    {
        private const string AssayRunDetailsExtension = ".assayRunDetails.xml";
        private const string AssayPackageManagerRootDirectory = "PM";
        private const string MatrixTransformsExt = ".MatrixTransformAnalysis.xml";
        private const string UserLayoutExt = ".assay-samplelayout";
        private const string AssayExt = ".assay.xml";
        private static readonly string NormeRexTemporaryRoot = "AnalysisPlugins";
        private string _pluginTemporaryFolder = null;

        /// <summary>
        /// Gets details of specified assay run
        /// </summary>
        public AssayRunDetails AssayRunDetails { get; private set; }

        /// <summary>
        /// Gets the assay representation that was created specially by the plugins for the computation
        /// </summary>
        public assay Assay { get; private set; }

        /// <summary>
        /// Gets path to file with assay that were processed by external analysers
        /// </summary>
        public string AssayFilePath { get; private set; }

        /// <summary>
        /// Gets path to file with raw data 
        /// </summary>
        public string PmcFilePath { get; private set; }

        /// <summary>
        /// Gets path to file with results data (FieldData file)
        /// </summary>
        public string FieldDataFilePath { get; private set; }

        /// <summary>
        /// Gets path to file with user layout
        /// </summary>
        public string LayoutFilePath { get; private set; }

        /// <summary>
        /// Gets path to file with matrix transformations analysis configuration file
        /// </summary>
        public string ConfigFilePath { get; private set; }

        /// <summary>
        /// Gets path to file with run details
        /// </summary>
        public string RunDetailsFilePath { get; private set; }

        /// <summary>
        /// Gets or sets path to temporary folder where will be saved analyzed data
        /// </summary>
        private string PluginTemporaryFolder
        {
            get
            {
                // The folder path is created lazily once per instance, each time with a new GUID,
                // so separate instances never share a folder.
                return this._pluginTemporaryFolder ?? (this._pluginTemporaryFolder = this.GetTemporaryFolder());
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~PluginsInputStorage()
        {
            // The finalizer also removes the folder in case Dispose was never called.
            this.DisposeImpl();
        }

        /// <summary>
        /// Check data value that are necessary for analysis performing.
        /// </summary>
        public void CheckDataForAnalysisPerforming()
        {
            if (this.AssayRunDetails == null)
            {
                throw new NotLoadedAssayRunDetailsException("Details loading are require before report building");
            }

            if (this.Assay == null)
            {
                throw new NotStoredAssayXmlException("Assay xml storing are require before report building");
            }
        }

        /// <summary>
        /// Initialize storag by means of loading all information that are necessary  for report generation
        /// </summary>
        /// <param name="assayRunDetailsFilePath">File path to assay run details that contains information about assay run, assay etc</param>
        public void LoadRunDetails(string assayRunDetailsFilePath)
        {
            string fileName = Path.GetFileName(assayRunDetailsFilePath);
            // A null file name skips this check and lets deserialization report the failure
            // instead.
            if (fileName != null && (!fileName.EndsWith(AssayRunDetailsExtension) || !File.Exists(assayRunDetailsFilePath)))
            {
                throw new FileNotFoundException("Can not load file *.assayRunDetails.xml", "*.assayRunDetails.xml");
            }

            try
            {
                this.AssayRunDetails = NormeRexObjectSerializer.DeserializeFile<AssayRunDetails>(assayRunDetailsFilePath);
            }
            catch (Exception exception)
            {
                // Any deserialization failure is reported as not loaded, with the original
                // exception kept as the inner one.
                throw new NotLoadedAssayRunDetailsException("Can not deserialize *.assayRunDetails.xml file", exception);
            }
        }

        /// <summary>
        /// Store assay xml data from specified string
        /// </summary>
        /// <param name="assayXml">String with assay xml</param>
        public void StoreAssayXml(string assayXml)
        {
            try
            {
                this.Assay = NormeRexObjectSerializer.DeserializeString<assay>(assayXml);
            }
            catch (Exception exception)
            {
                throw new ArgumentException("Can not deserialize *.assay.xml string", exception);
            }
        }

        /// <summary>
        /// Transform existed assay and file data to the external analyzer input data. Creates files in a temporary folder that satisfies to Matrix Transformation input requirement.
        /// </summary>
        /// <returns>True if tranformation successfuly passed; False - otherwise</returns>
        public bool InitialiseTransformInputs()
        {
            // Without plugin XML in the assay there is no matrix transform config to build, so no
            // files are written.
            if (this.Assay.PlugIn?.Any?.OuterXml == null)
            {
                return false;
            }

            var temporaryFolder = this.PluginTemporaryFolder;
            if (!Directory.Exists(temporaryFolder))
            {
                Directory.CreateDirectory(temporaryFolder);
            }

            string assayPath;
            string layoutPath;
            string runDetailsPath;
            string fieldDataPath;
            string pmcPath;
            string configPath;

            // The short-circuit stops at the first failed save, and in that case none of the path
            // properties are set.
            if (this.TrySaveAssay(temporaryFolder, out assayPath) &&
                this.TrySaveLayout(temporaryFolder, out layoutPath) &&
                this.TrySaveRunDetails(temporaryFolder, out runDetailsPath) &&
                this.TrySavePmc(temporaryFolder, out pmcPath) &&
                this.TrySaveConfig(temporaryFolder, out configPath))
            {
                // Field data is optional: its result is ignored and the path is set even when no
                // file was written.
                this.TrySaveFieldData(temporaryFolder, out fieldDataPath);

                this.AssayFilePath = assayPath;
                this.LayoutFilePath = layoutPath;
                this.RunDetailsFilePath = runDetailsPath;
                this.PmcFilePath = pmcPath;
                this.FieldDataFilePath = fieldDataPath;
                this.ConfigFilePath = configPath;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Save stored Assay to specified temporary folder
        /// </summary>
        /// <param name="tempDir">Temporary directory where file will be saved</param>
        /// <param name="assayPath">Saved file path</param>
        /// <returns>True if operation was successful; False - otherwise</returns>
        private bool TrySaveAssay(string tempDir, out string assayPath)
        {
            assayPath = Path.Combine(tempDir, string.Format("assay{0}", AssayExt));

            // The assay must have been stored first; InitialiseTransformInputs dereferences Assay
            // before this point.
            return NormeRexObjectSerializer.SerializeToFile(this.Assay, assayPath, true);
        }

        /// <summary>
        /// Save user layout configuration to specified temporary folder
        /// </summary>
        /// <param name="tempDir">Temporary directory where file will be saved</param>
        /// <param name="layoutPath">Saved file path</param>
        /// <returns>True if operation was successful; False - otherwise</returns>
        private bool TrySaveLayout(string tempDir, out string layoutPath)
        {
            // This throws NullReferenceException if any level of the run details chain is null,
            // unlike the null-conditional reads used for raw data.
            var userLayoutFromXml = this.AssayRunDetails.Assay.UserData.Layout.UserLayout;
            layoutPath = Path.Combine(tempDir, string.Format("layout{0}", UserLayoutExt));

            // save anyway, even if data is null
            return NormeRexObjectSerializer.SerializeToFile(userLayoutFromXml, layoutPath, true);
        }

        /// <summary>
        /// Save run details data to specified temporary folder
        /// </summary>
        /// <param name="tempDir">Temporary directory where file will be saved</param>
        /// <param name="runDetailsPath">Saved file path</param>
        /// <returns>True if operation was successful; False - otherwise</returns>
        private bool TrySaveRunDetails(string tempDir, out string runDetailsPath)
        {
            runDetailsPath = Path.Combine(tempDir, string.Format("rundetails{0}", AssayRunDetailsExtension));
            return NormeRexObjectSerializer.SerializeToFile(this.AssayRunDetails, runDetailsPath, false);
        }

        /// <summary>
        /// Save raw data to specified temporary folder
        /// </summary>
        /// <param name="tempDir">Temporary directory where file will be saved</param>
        /// <param name="pmcPath">Saved file path</param>
        /// <returns>True if operation was successful; False - otherwise</returns>
        private bool TrySavePmc(string tempDir, out string pmcPath)
        {
            var pmcFileData = this.AssayRunDetails?.Assay?.UserData?.RawData?.Contents?.Value;
            pmcPath = Path.Combine(tempDir, "pmc.txt");
            // Empty or missing raw data counts as failure, so the whole transformation returns
            // false.
            return !string.IsNullOrEmpty(pmcFileData) && this.WriteFile(pmcPath, pmcFileData);
        }

        /// <summary>
        /// Save field data (results data) to specified temporary folder
        /// </summary>
        /// <param name="tempDir">Temporary directory where file will be saved</param>
        /// <param name="fieldDataPath">Saved file path</param>
        /// <returns>True if operation was successful; False - otherwise</returns>
        private bool TrySaveFieldData(string tempDir, out string fieldDataPath)
        {
            var fieldDataFileData = this.AssayRunDetails?.Assay?.UserData?.FieldData?.Contents?.Value;
            fieldDataPath = Path.Combine(tempDir, "fielddata.txt");
            // Errors are suppressed here so a write failure only leaves the field data file
            // absent.
            return !string.IsNullOrEmpty(fieldDataFileData) && this.WriteFile(fieldDataPath, fieldDataFileData, true);
        }

        /// <summary>
        /// Save updated matrix transformation configuration to specified temporary folder
        /// </summary>
        /// <param name="tempDir">Temporary directory where file will be saved</param>
        /// <param name="configPath">Saved file path</param>
        /// <returns>True if operation was successful; False - otherwise</returns>
        private bool TrySaveConfig(string tempDir, out string configPath)
        {
            var newConfig = this.ReadAndUpdateConfig();
            configPath = Path.Combine(tempDir, string.Format("config{0}", MatrixTransformsExt));
            // The file is written before validation because the validator works on a file path; a
            // config that fails validation still stays in the temporary folder.
            if (!NormeRexObjectSerializer.SerializeToFile(newConfig, configPath))
            {
                return false;
            }

            string errorInfo;
            return MatrixTransformAnalysisValidator.Validate(configPath, out errorInfo);
        }

        /// <summary>
        /// Gets new values for XML section parameters
        /// The data will be replaced with same insertions in assay xml that were checked by validation for comparability
        /// </summary>
        /// <returns>The updated matrix transformation configuration</returns>
        private MatrixTransformAnalysis ReadAndUpdateConfig()
        {
            var config = NormeRexObjectSerializer.DeserializeString<MatrixTransformAnalysis>(this.Assay.PlugIn.Any.OuterXml);
            var paramValuesDictionary = this.ReadParamValues();
            var newParams = this.GetNewParametersWithXPath();
            // With no transforms there is nothing to update, so the deserialized config is
            // returned unchanged.
            if (config.Transforms?.Transform == null || !config.Transforms.Transform.Any())
            {
                return config;
            }

            // update transform settings
            foreach (var kvp in paramValuesDictionary)
            {
                // A TransNum of 0 does not address a transform in this loop, and entries without a
                // value would leave nothing to apply.
                if (kvp.Key == 0 || kvp.Value == null)
                {
                    continue;
                }

                // TransNum is one-based, so a key of 3 addresses Transform[2]; key 0 was skipped
                // above, and keys beyond the array length are ignored rather than raising.
                var index = kvp.Key - 1;
                if (!(index >= 0 && index < config.Transforms.Transform.Length))
                {
                    continue;
                }

                var transform = config.Transforms.Transform[index];
                var settings = this.GetSettingsForTransform(transform, kvp.Value);
                if (settings != null)
                {
                    // Only a non-null result replaces the settings, so a transform whose class or
                    // data type does not match keeps its current settings.
                    transform.Settings.Item = settings;
                }
            }

            // XPath updates run after the per-transform settings replacement, so a value written
            // through an MtaXPath wins over the same field set in the loop above.
            foreach (var kvp in newParams)
            {
                // update config with given MTA path
                if (kvp.Value.TransNum != 0)
                {
                    this.UpdateConfigFromMtaPath(ref config, kvp.Value.MtaXPath, kvp.Value.Value);
                }
            }

            return config;
        }

        /// <summary>
        /// Update Matrix Transform Analysis config with specified values and XPath
        /// </summary>
        /// <param name="config">Matrix Transform Analysis config needed to be updated</param>
        /// <param name="mtaXPath">XPath to the value that needed to be updated</param>
        /// <param name="value">new value</param>
        private void UpdateConfigFromMtaPath(ref MatrixTransformAnalysis config, string mtaXPath, string value)
        {
            // The config is round-tripped through XML so that an arbitrary XPath can address any
            // field, then deserialized back; the caller's reference is replaced with a new object.
            var configXml = NormeRexObjectSerializer.SerializeToString(config);
            var transformXml = new XmlDocument();
            transformXml.LoadXml(configXml);
            XPathNavigator navigator = transformXml.CreateNavigator();

            if (navigator.NameTable != null)
            {
                var namespaceManager = new XmlNamespaceManager(navigator.NameTable);
                // MtaXPath expressions must use the "tns" prefix for this namespace; an expression
                // with no prefix will not match namespaced elements and nothing is changed.
                namespaceManager.AddNamespace("tns", "http://www.normerex.com/matrixtransformanalysis");
                // Every matching node gets the same value; an XPath that matches nothing leaves
                // the config unchanged without an error.
                foreach (XPathNavigator foundNode in navigator.Select(mtaXPath, namespaceManager))
                {
                    foundNode.SetValue(value);
                }
            }
            else
            {
                throw new MatrixTransformException(
                    string.Format("Cannot update transform property with specified MtaXPath '{0}'", mtaXPath));
            }

            configXml = transformXml.OuterXml;
            config = NormeRexObjectSerializer.DeserializeString<MatrixTransformAnalysis>(configXml);
        }

        /// <summary>
        /// Gets values and XPath for XML parameters that are refer to Matrix Transform Analysis (MTA) values
        /// </summary>
        /// <returns>The Dictionary with pairs: "XML sectionId" + 'Value/XPath" etc</returns>
        private Dictionary<string, ParamValues> GetNewParametersWithXPath()
        {
            // Only Item6 sections carry matrix transform parameters.
            var sections = this.Assay.sections.Where(x => x.id == assaySectionID.Item6).ToList();
            if (!sections.Any())
            {
                return new Dictionary<string, ParamValues>();
            }

            var transValues = new Dictionary<string, ParamValues>();
            foreach (var section in sections)
            {
                var paramEntries = section.ParamEntry;
                if (paramEntries != null)
                {
                    paramEntries.Where(x => !string.IsNullOrWhiteSpace(x.MtaXPath)).ToList().ForEach(
                        x =>
                            {
                                // Add throws on a duplicate id, so ids must be unique across all
                                // matching sections.
                                transValues.Add(
                                    x.id,
                                    new ParamValues(x.TransNumSpecified ? x.TransNum : -1, x.MtaXPath, x.Data.ToString(CultureInfo.InvariantCulture)));
                            });
                }

                if (!string.IsNullOrWhiteSpace(section.ParamTable?.MtaXPath))
                {
                    transValues.Add(
                        section.ParamTable.id,
                        new ParamValues(
                            section.ParamTable.TransNumSpecified ? section.ParamTable.TransNum : -1,
                            section.ParamTable.MtaXPath,
                            section.ParamTable.Data));
                }
            }

            var properties = this.AssayRunDetails?.Assay?.UserData?.Properties;
            if (properties != null)
            {
                // Each collected value must be matched by at least one property, so with 4
                // MtaXPath entries and 3 properties this throws; extra properties are allowed and
                // ignored.
                if (this.AssayRunDetails.Assay.UserData.Properties.Length < transValues.Count)
                {
                    throw new MatrixTransformException(
                        "The number of specified properties should be the same or greater as number of values. " +
                        string.Format("Expected: '{0}', actual: '{1}'", transValues.Count, properties.Length));
                }

                foreach (var property in properties)
                {
                    // A property without an id is rejected even if no collected value would have
                    // used it.
                    if (property.Id == null)
                    {
                        throw new MatrixTransformException("AssayRunDetails property item has no specified id");
                    }

                    // Properties are matched to parameters by section element id; the property
                    // value replaces the default Data taken from the assay.
                    if (transValues.ContainsKey(property.Id))
                    {
                        transValues[property.Id].Value = property.Value;
                    }
                }
            }

            return transValues;
        }

        /// <summary>
        /// Gets parameter values from stored Assay
        /// </summary>
        /// <returns>The Dictionary with pairs: "MTA index" + "value"</returns>
        private Dictionary<int, ParamValues> ReadParamValues()
        {
            // Only Item6 sections carry matrix transform parameters.
            var sections = this.Assay.sections.Where(x => x.id == assaySectionID.Item6).ToList();
            if (!sections.Any())
            {
                return new Dictionary<int, ParamValues>();
            }

            var transValues = new Dictionary<int, ParamValues>();
            foreach (var section in sections)
            {
                if (section.ParamEntry != null)
                {
                    // Only entries with TransNum are kept here, and Add throws if two of
                    // them share a TransNum.
                    section.ParamEntry.Where(x => x.TransNumSpecified).ToList().ForEach(
                        x => transValues.Add(
                            x.TransNum,
                            new ParamValues(x.TransNum, x.MtaXPath, x.Data.ToString(CultureInfo.InvariantCulture))));
                }

                var paramTable = section.ParamTable;
                if (paramTable != null)
                {
                    if (paramTable.TransNumSpecified)
                    {
                        // Tables carry their DataType so that GetSettingsForTransform can tell
                        // which table shape the value holds; Add throws if an entry already used
                        // this TransNum.
                        transValues.Add(paramTable.TransNum, new ParamValues(paramTable.TransNum, paramTable.MtaXPath, paramTable.Data, paramTable.DataType));
                    }
                }
            }

            // ArrayTransNums is a comma-separated list of one-based transform numbers; the value
            // at position i of TableData goes to the i-th number, so "2,5" sends TableData[0] to
            // transform 2 and TableData[1] to transform 5.
            if (!string.IsNullOrWhiteSpace(this.AssayRunDetails.Assay.ArrayTransNums) && transValues.Any())
            {
                var mtaIndexes = this.AssayRunDetails.Assay.ArrayTransNums.ReadCsvToInts().ToList();
                // The list and TableData must line up one to one, otherwise values would land on
                // the wrong transform.
                if (mtaIndexes.Count != this.AssayRunDetails.Assay.UserData.TableData.Length)
                {
                    throw new MatrixTransformException(
                        "The number of Transforms should be the same as number of TableData. " +
                        string.Format("Expected: '{0}', actual: '{1}'.", mtaIndexes.Count, this.AssayRunDetails.Assay.UserData.TableData.Length));
                }

                foreach (var mtaIndex in mtaIndexes)
                {
                    var tableDataIndex = mtaIndexes.IndexOf(mtaIndex);
                    if (tableDataIndex >= this.AssayRunDetails.Assay.UserData.TableData.Length)
                    {
                        throw new MatrixTransformException(string.Format("The TableData does not contain data with index '{0}'.", tableDataIndex));
                    }

                    if (!transValues.ContainsKey(mtaIndex))
                    {
                        // A transform named only in ArrayTransNums still gets an entry, with no
                        // XPath or data type, so its table value can be applied.
                        transValues.Add(mtaIndex, new ParamValues(mtaIndex, null, null));
                    }

                    // The table value overrides any Data that came from the assay section for the
                    // same transform.
                    transValues[mtaIndex].Value = this.AssayRunDetails.Assay.UserData.TableData[tableDataIndex];
                }
            }

            return transValues;
        }

        /// <summary>
        /// Gets all settings for transform that must changed according to current sectionEnty parameters possibility to modify this transform
        /// This is two objects: ConcentrationSettings (TransNum=n) and just Concentration (TransNum=0)
        /// </summary>
        /// <param name="transform">The transform.</param>
        /// <param name="newValue">New value for data entry</param>
        /// <returns>Object for transform configuration</returns>
        private object GetSettingsForTransform(MatrixTransformAnalysisTransformsTransform transform, ParamValues newValue)
        {
            switch (transform.ClassName)
            {
                case ClassName.FactorTransform:
                    // create new settings object
                    return new MatrixTransformAnalysisTransformsTransformSettingsFactor
                    {
                        Value = newValue.Value
                    };

                case ClassName.DilutionFactorTransform:
                    MatrixTransformAnalysisTransformsTransformSettingsDilutionFactors dilutionFactorTransform = null;
                    if (transform.Settings != null)
                    {
                        dilutionFactorTransform = transform.Settings.Item as MatrixTransformAnalysisTransformsTransformSettingsDilutionFactors;
                    }

                    // Dilution factors are replaced only when the value is a 16 by 24 table; any
                    // other shape returns the existing settings unchanged.
                    if (newValue.DataType != assaySectionParamTableDataType.Table16_by_24)
                    {
                        return dilutionFactorTransform;
                    }

                    // The existing Types are kept and only Factors change; with no existing
                    // dilution settings there is nothing to base them on, so null is returned and
                    // the transform is left as is.
                    return dilutionFactorTransform != null
                               ? new MatrixTransformAnalysisTransformsTransformSettingsDilutionFactors
                                     {
                                         Types =
                                             dilutionFactorTransform
                                             .Types,
                                         Factors
                                             =
                                             newValue.Value
                                     }
                               : null;

                case ClassName.StandardCurveFitTransform:
                    // Concentration settings from a section cannot be applied to a Multiplex
                    // assay, so this throws rather than silently skipping.
                    if (this.Assay.containerSampleHandlingSpecified &&
                        this.Assay.containerSampleHandling == assayContainerSampleHandling.Multiplex)
                    {
                        throw new NotSupportedException(
                            "Can not apply concentration settings from the section to StandardCurveFit transform because it is not applicable for Multiplex assay");
                    }

                    StandardCurveFitSettings concentrationsTransform =
                        null;
                    if (transform.Settings != null)
                    {
                        concentrationsTransform = transform.Settings.Item as StandardCurveFitSettings;
                    }

                    // Concentrations are replaced only for an 8 by 12 table; any other shape keeps
                    // the existing settings.
                    if (newValue.DataType != assaySectionParamTableDataType.Table8_by_12)
                    {
                        return concentrationsTransform;
                    }

                    if (concentrationsTransform != null)
                    {
                        // A copy is changed instead of the original, so the settings object
                        // already on the transform is not changed until the caller assigns the
                        // result.
                        var clone = concentrationsTransform.CopyReflectionObject();
                        clone.Concentrations = newValue.Value;
                        return clone;
                    }

                    break;
            }

            return null;
        }

        /// <summary>
        /// Write the specified content to file
        /// </summary>
        /// <param name="filePath">Absolute path to file that should be saved</param>
        /// <param name="content">File content</param>
        /// <param name="suppressErrors">True if need to return false in case error; False - to throw exception</param>
        /// <returns>True if all was passed without errors; False - otherwise</returns>
        private bool WriteFile(string filePath, string content, bool suppressErrors = false)
        {
            try
            {
                string containerDir = Path.GetDirectoryName(filePath);
                if (containerDir != null && !Directory.Exists(containerDir))
                {
                    Directory.CreateDirectory(containerDir);
                }

                using (StreamWriter sw = new StreamWriter(filePath))
                {
                    sw.Write(content);
                }

                return true;
            }
            catch (Exception)
            {
                if (suppressErrors)
                {
                    return false;
                }

                throw;
            }
        }

        /// <summary>
        /// Create unique path to temporary folder inside the system temporary folder
        /// </summary>
        /// <returns>Path to temporary folder</returns>
        private string GetTemporaryFolder()
        {
            // The GUID keeps concurrent analyses from writing into each other's folders.
            return Path.Combine(Path.GetTempPath(), NormeRexTemporaryRoot, AssayPackageManagerRootDirectory, Guid.NewGuid().ToString());
        }

        /// <summary>
        /// Delete temporary folder with all its subfolders
        /// </summary>
        /// <param name="path">Path to temporary folder</param>
        private static void DeleteTemporaryFolder(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    return;
                }

                var directory = new DirectoryInfo(path);
                // Files are deleted one by one first so that a single locked file does not stop
                // the others from being removed.
                foreach (var subFile in directory.GetFiles("*", SearchOption.AllDirectories))
                {
                    try
                    {
                        File.Delete(subFile.FullName);
                    }
                    catch
                    {
                        // That's fine
                    }
                }

                // Failures are swallowed because cleanup also runs from the finalizer, where an
                // exception must not escape.
                Directory.Delete(path, true);
            }
            catch
            {
                // That's fine
            }
        }

        /// <summary>
        /// Implementation of IDisposable
        /// </summary>
        /// <remarks>
        /// Do not make this method virtual.
        /// A derived class should not be able to override this method.
        /// </remarks>
        public void Dispose()
        {
            this.DisposeImpl();
            // The folder is already removed, so the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose implementation
        /// </summary>
        private void DisposeImpl()
        {
            // If no folder was ever used this builds a fresh path that does not exist, and the
            // delete returns straight away.
            DeleteTemporaryFolder(this.PluginTemporaryFolder);
        }

        /// <summary>
        /// Storage for parameter values
        /// </summary>
        private class ParamValues
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="ParamValues"/> class.
            /// </summary>
            /// <param name="transNum">MTA parameter transform index</param>
            /// <param name="mtaXPath">XML parameter MtaXPath</param>
            /// <param name="value">Value in string representation</param>
            /// <param name="dataType">The data type.</param>
            public ParamValues(int transNum, string mtaXPath, string value, assaySectionParamTableDataType? dataType = null)
            {
                this.MtaXPath = mtaXPath;
                this.Value = value;
                this.TransNum = transNum;
                this.DataType = dataType;
            }

            /// <summary>
            /// Gets or sets data type (for tables only)
            /// </summary>
            public assaySectionParamTableDataType? DataType { get; set; }

            /// <summary>
            /// Gets or sets XPath to element which will receive a new value
            /// </summary>
            public string MtaXPath { get; set; }

            /// <summary>
            /// Gets or sets value in string representation
            /// </summary>
            public string Value { get; set; }

            /// <summary>
            /// Gets or sets matrix transformation number
            /// </summary>
            public int TransNum { get; set; }
        }
    }
}
