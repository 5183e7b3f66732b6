/*
 * Builds sample groups for one container, keeping only the types listed in the dose-response
 * settings and ordering them by that list, then fills each group's replicates with dilution values
 * from the builder. LoadSampleGroups must run before GetSampleGroups, and processing reads only
 * the container at zContainerIndex.
 */
using System.Collections.Generic;
using System.Linq;

using NormeRex.Analysis.Transforms;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.SampleData;

namespace App.Concentrations
{
  internal class SampleDilutionTransform : TransformProcessorBase
  {
    private readonly SampleDilutionBuilder sampleDilutionBuilder;
    private readonly int zContainerIndex;

    public SampleDilutionTransform(
      IProcessorData processorData,
      SampleDilutionBuilder sampleDilutionBuilder,
      int transformIndex,
      int zContainerIndex)
      : base(processorData, transformIndex)
    {
      this.sampleDilutionBuilder = sampleDilutionBuilder;
      this.zContainerIndex = zContainerIndex;
    }

    private DoseResponseCurvesSettings Settings
    {
      get
      {
        // Null when the transform's settings item is of another type.
        return this.Transform.Settings.Item as DoseResponseCurvesSettings;
      }
    }

    private SampleDilutionBuilder SampleDilutionBuilder => this.sampleDilutionBuilder;

    private int ZContainerIndex => this.zContainerIndex;

    public void LoadSampleGroups()
    {
      foreach (var sample in this.GetOrderedSamples())
      {
        this.SampleData.Add(new SampleGroupInfo(
          0, sample, new List<SampleReplicateInfo>()));
      }
    }

    protected override void ProcessSamples()
    {
      var container = this.Layout.GetCorrespondingContainer(this.ZContainerIndex);
      var matrix = this.GetInputMatrix(this.ZContainerIndex);

      this.SampleData.ForEach(groupInfo => this.FillReplicates(
        groupInfo, container, this.ZContainerIndex, matrix));
    }

    protected override double[] GetDilutionValues(SampleGroupInfo groupInfo)
    {
      // FillReplicates pairs these values by position with the sample's replicates, and replicates
      // past the end of the array get 0.
      return this.SampleDilutionBuilder.Build(groupInfo.Sample);
    }

    private IEnumerable<SampleInfo> GetOrderedSamples()
    {
      var dilutionValues = CsvFormatter.ReadCsvToInts(this.Settings.Type, System.Globalization.CultureInfo.CurrentCulture);

      // Maps each listed value to its place in the list; a value listed twice makes ToDictionary
      // throw.
      var orderOfValues = dilutionValues
        .Select((dilution, index) => new { Dilution = dilution, Index = index })
        .ToDictionary(pair => pair.Dilution, pair => pair.Index);

      // Example: Type "3,1" gives the order {3:0, 1:1}, so samples with TypeId 3 come first, then
      // TypeId 1, each sorted by Group; types not in the list are dropped.
      return this.Layout.SampleGroups(this.ZContainerIndex)
        .Where(item => dilutionValues.Contains(item.TypeId))
        .OrderBy(item => orderOfValues[item.TypeId]).ThenBy(item => item.Group);
    }
  }
}
