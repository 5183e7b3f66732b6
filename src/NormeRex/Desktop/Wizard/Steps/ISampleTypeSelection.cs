/*
 * Contract exposing checkable sample types, a flag for managing them, and a method that updates
 * them.
 */
using System.Collections.Generic;

namespace NormeRex.Desktop.Wizard.Steps {
public interface ISampleTypeSelection  {
  IEnumerable<CheckableSampleTypeViewModel> SampleTypes { get; }
  bool CanManageSampleTypes { get; }
  void UpdateSampleTypes(IEnumerable<CheckableSampleTypeViewModel> sampleTypes);
}
}
