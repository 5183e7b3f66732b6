namespace NormeRex.Data.Assays
{
  using NormeRex.Data.Pmc;
  using NormeRex.Data.Xml;
  using NormeRex.PlugIns.Packages;
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;

  /// <summary>
  /// Helper methods that manipulate &amp; unpack data used to support assay related data.
  /// </summary>
  public static class AssayDataHelpers
  {
    /// <summary>
    /// Creates an instance of <see cref="AssayRunDetailsAssayUserDataRawDataMatrix" /> filled with the given containers
    /// </summary>
    /// <param name="containers">The containers to fill the array with.</param>
    /// <param name="measurements">The measurements.</param>
    /// <returns>An instance of <see cref="AssayRunDetailsAssayUserDataRawDataMatrix" /> filled with the given containers</returns>
    public static AssayRunDetailsAssayUserDataRawDataMatrix[] PackMatrixNames(Containers<double> containers, SupportedMeasurements measurements)
    {
      // Unlike the field overload there is no count check here, so measurements.Matrices must hold
      // at least NumMatrices entries, matched by index. With zero matrices the result is an empty
      // array.
      AssayRunDetailsAssayUserDataRawDataMatrix[] rawDataMatrixArray = new AssayRunDetailsAssayUserDataRawDataMatrix[containers.NumMatrices];
      for (int index = 0; index < containers.NumMatrices; ++index)
        rawDataMatrixArray[index] = new AssayRunDetailsAssayUserDataRawDataMatrix()
        {
          Id = measurements.Matrices[index].Id,
          Name = containers.NamesOfMatrices[index].EscapeDataString()
        };
      return rawDataMatrixArray;
    }

    /// <summary>
    /// Creates an instance of <see cref="AssayRunDetailsAssayUserDataFieldDataMatrix" /> filled with the given containers
    /// </summary>
    /// <param name="containers">The containers to fill the array with.</param>
    /// <param name="measurements">The measurements.</param>
    /// <returns>An instance of <see cref="AssayRunDetailsAssayUserDataFieldDataMatrix" /> filled with the given containers</returns>
    public static AssayRunDetailsAssayUserDataFieldDataMatrix[] PackMatrixNames(FieldContainers containers, SupportedMeasurements measurements)
    {
      // Field matrices must match the protocol's field matrices one for one, because the loop
      // below pairs them by index; a count mismatch throws rather than producing misnamed entries.
      if (containers.NumMatrices != measurements.FieldMatrices.Count())
        throw new AssayDataInvalidException("The given Field Data is incompatible with measurements for this protocol.", null);
      AssayRunDetailsAssayUserDataFieldDataMatrix[] rawDataMatrixArray = new AssayRunDetailsAssayUserDataFieldDataMatrix[containers.NumMatrices];
      for (int index = 0; index < containers.NumMatrices; ++index)
        rawDataMatrixArray[index] = new AssayRunDetailsAssayUserDataFieldDataMatrix()
        {
          Id = measurements.FieldMatrices[index].Id,
          Name = containers.NamesOfMatrices[index].EscapeDataString()
        };
      return rawDataMatrixArray;
    }

    /// <summary>Loads configuration data from protocol datastore.</summary>
    /// <param name="root">The root.</param>
    /// <param name="protocol">The data store where configuration is located.</param>
    /// <returns>Loaded configuration data</returns>
    public static ConfigParameters LoadConfigParameters(
      assay root,
      IAssayPackageProtocol protocol)
    {
      // The settings come from the definition first, and then the protocol's default raw and field
      // data files are added; each is an empty string when no file can be read.
      ConfigParameters configs = AssayDataHelpers.LoadConfigParameters(root);
      configs.DefaultRawData = AssayDataHelpers.GetSampleTextData(protocol);
      configs.DefaultFieldData = AssayDataHelpers.GetFieldText(protocol);
      return configs;
    }

    /// <summary>Loads configuration data from XML.</summary>
    /// <param name="root">The root.</param>
    /// <returns>Loaded configuration data</returns>
    public static ConfigParameters LoadConfigParameters(assay root)
    {
      // Optional XML flags count only when their Specified partner is set, so an unset flag reads
      // false. HasSampleIds is the exception and defaults to true when sampleIDs is not given. The
      // PDF engine defaults to NormeRex, and missing resource references become an empty array,
      // never null.
      ConfigParameters configParameters = new ConfigParameters()
      {
        Name = root.name,
        Version = AssayDataHelpers.GetAssayVersion(root),
        ContainerName = "Plate",
        RackMode = root.Layouts.Type.Equals(assayLayoutsType.Rack),
        PluginAssembly = root.pluginAssembly,
        PluginClass = root.pluginClass,
        IsAnalysisChartAllowed = root.analysisChartControlSpecified && root.analysisChartControl,
        IsMultipleContainerModeAllowed = root.multipleContainerSpecified && root.multipleContainer,
        LayoutDetails = root.Layouts,
        PdfReportingEngine = root.pdfReportingEngineSpecified ? root.pdfReportingEngine : assayPdfReportingEngine.NormeRex,
        RequiesPro = root.requiresProSpecified && root.requiresPro,
        AutoPrint = root.autoPrintSpecified && root.autoPrint,
        HasSampleIds = !root.sampleIDsSpecified || root.sampleIDs,
        SampleIdsTypes = root.sampleIdTypes,
        References = root.ResourceReferences != null ? root.ResourceReferences : new ResourceReferencesReference[0]
      };
      return configParameters;
    }

    private static Version GetAssayVersion(assay alm)
    {
      // An absent version becomes 0.0; a non-empty string that is not a valid version makes the
      // Version constructor throw.
      return string.IsNullOrEmpty(alm.version) ? new Version() : new Version(alm.version);
    }

    private static string GetSampleTextData(IAssayPackageProtocol protocol)
    {
      return AssayDataHelpers.GetData(protocol.LayoutRawData);
    }

    private static string GetFieldText(IAssayPackageProtocol protocol)
    {
      return AssayDataHelpers.GetData(protocol.LayoutFieldData);
    }

    private static string GetData(IEnumerable<string> filePaths)
    {
      // Only the first existing file counts; with no paths, a null list or no existing file, the
      // result is an empty string.
      LayoutRawData source = AssayDataHelpers.ReadLayoutData(filePaths).FirstOrDefault();
      return source?.Data ?? "";
    }

    /// <summary>
    /// Lazy iterator: files are only read as the caller enumerates, so GetData, which takes just
    /// the first, never reads later files.
    /// </summary>
    private static IEnumerable<LayoutRawData> ReadLayoutData(IEnumerable<string> filePaths)
    {
      if (filePaths != null)
      {
        foreach (string filePath1 in filePaths)
        {
          // Forward slashes are turned into the platform separator so paths written in either
          // style resolve; a null entry stays null and File.Exists then returns false, so it is
          // skipped.
          string filePath2 = filePath1?.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
          // Missing files are skipped silently instead of throwing, so a protocol that lists
          // absent data files still loads.
          if (File.Exists(filePath2))
          {
            string data;
            using (StreamReader streamReader = new StreamReader(filePath2))
            {
              data = streamReader.ReadToEnd();
            }
            yield return new LayoutRawData(filePath2, data);
          }
        }
      }
    }
  }
}
