/*
 * Turns the parsed data models into a ParserResult. Plate geometry is resolved first, because its
 * dimensions drive both the position numbering and the size of every matrix the builders create.
 * The resulting position list is shared by the measurement and field builders, so the i-th value
 * of every column lands on the same well. Analyte names, container ids and metadata are derived
 * from the same model list. GetSupportedMeasurements is a lighter path that needs only the
 * geometry, measurement and field models.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Builders;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.ParserModels;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Parsers
{
  public class Parser
  {
    public ParserResult Parse(IReadOnlyList<IDataModel> dataModels)
    {
      var measurementDataModels = dataModels.OfType<MeasurementDataModel>().ToArray();
      var fieldDataModels = dataModels.OfType<FieldDataModel>().ToArray();

      // First throws if there is no geometry model, and an unknown geometry key raises the import
      // message exception inside PlateGeometryParser.
      var plateGeometryDataModel = dataModels.OfType<PlateGeometryDataModel>().First();
      var plateSize = _plateGeometryParser.Parse(plateGeometryDataModel);

      var plateSearchDataModel = dataModels.OfType<PositionsDataModel>().First();
      var positionIndices = _platePositionsParser.Parse(plateSearchDataModel, plateSize);

      // Each result is turned into an array with ToArray, so the builders and GetContainerIds all
      // enumerate the same fixed sequence.
      var measurementContainers = _measurementsParser.Parse(measurementDataModels).ToArray();
      var analyteNames = _analyteNamesParser.Parse(dataModels.OfType<AnalyteNameDataModel>()).ToArray();
      var fieldDataContainers = _fieldDataParser.Parse(fieldDataModels).ToArray();

      var containers = new ContainersBuilder(plateSize, positionIndices).Build(measurementContainers);
      // fieldContainers is null when the file has no field data.
      var fieldContainers = new FieldContainersBuilder(plateSize, positionIndices).Build(fieldDataContainers);

      return new ParserResult(
        GetSupportedMeasurement(plateSize, measurementDataModels, fieldDataModels),
        containers,
        fieldContainers,
        GetContainerIds(analyteNames, measurementContainers),
        GetMetaData(dataModels).ToArray()
      );
    }

    public SupportedMeasurements GetSupportedMeasurements(IReadOnlyList<IDataModel> dataModels)
    {
      var plateGeometryDataModel = dataModels.OfType<PlateGeometryDataModel>().First();
      var plateSize = _plateGeometryParser.Parse(plateGeometryDataModel);
      return GetSupportedMeasurement(plateSize, dataModels.OfType<MeasurementDataModel>().ToArray(), dataModels.OfType<FieldDataModel>().ToArray());
    }

    private SupportedMeasurements GetSupportedMeasurement(
      Dimensions plateSize,
      IReadOnlyList<MeasurementDataModel> measurementDataModels,
      IReadOnlyList<FieldDataModel> fieldDataModels
    )
    {
      var supportedMeasurementsBuilder =
        new SupportedMeasurementsBuilder(plateSize);

      return supportedMeasurementsBuilder.Build(measurementDataModels, fieldDataModels);
    }

    private IEnumerable<MetaData> GetMetaData(IReadOnlyList<IDataModel> dataModels)
    {
      // OfType<MetaDataModel> also picks up the plate geometry and plate name models, because both
      // derive from MetaDataModel.
      return new MetaDataParser().Parse(dataModels.OfType<MetaDataModel>());
    }

    /// <summary>
    /// Returns one id per measurement container, in container order. The id is the matching analyte
    /// name if there is one, otherwise a fallback, so index 3 with no name gives "Analyte 3".
    /// </summary>
    private string[] GetContainerIds(AnalyteName[] analyteNames, MeasurementContainer[] measurementContainers)
    {
      var analyteIndices = measurementContainers.Select(x => x.AnalyteIndex);
      var containerIds = new List<string>();
      foreach (var analyteIndex in analyteIndices)
      {
        var analyteName = analyteNames.FirstOrDefault(x => x.AnalyteIndex == analyteIndex);
        containerIds.Add(analyteName is null ? $"Analyte {analyteIndex}" : analyteName.Name);
      }

      return containerIds.ToArray();
    }

    private readonly PlateGeometryParser _plateGeometryParser = new PlateGeometryParser();
    private readonly PlatePositionsParser _platePositionsParser = new PlatePositionsParser();
    private readonly MeasurementsParser _measurementsParser = new MeasurementsParser();
    private readonly AnalyteNamesParser _analyteNamesParser = new AnalyteNamesParser();
    private readonly FieldDataParser _fieldDataParser = new FieldDataParser();
  }
}
