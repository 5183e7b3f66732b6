/*
 * Defines the import targets that describe where imported data can go: container IDs, field data,
 * named measurement sections and single parameter entries. Each implements IImportTarget, exposing
 * a display name, data type, measurements, priority and known type, with values fixed at
 * construction or constant. FieldMatrixTargetCollection is itself a target and also yields one
 * FieldMatrixImportTarget per index, passing itself as the parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Desktop.Analysis;
using NormeRex.Desktop.DataImport;
using NormeRex.PlugIns.DataImport;

namespace ImportWizard
{
  class ContainerIdsImportTarget : IImportTarget
  {
    private readonly string importTargetName;
    private readonly DataType dataType;
    private readonly SupportedMeasurements measurements;
    private readonly string defaultValueBase;
    /// <summary>
    /// Priority is -1 here, while the other targets in this file report 0.
    /// </summary>
    private readonly int priority = -1;
    private readonly ImportTargetKnownType importTargetKnownType = ImportTargetKnownType.ContainerIDs;

    public ContainerIdsImportTarget(SupportedMeasurements measurements)
    {
      if (measurements == null)
        throw new ArgumentNullException("measurements");

      this.measurements = measurements;
      importTargetName = ImportTargetNaming.GetContainerIDsTargetName(measurements.UsePlexContainers);
      // The default value base is the container name followed by a single space.
      defaultValueBase
        = string.Concat(ContainerNamingHelper.GetContainerName(measurements.UsePlexContainers, false),
                        " ");
      dataType = DataType.ListNumeric;
    }

    public string ImportTargetName
    {
      get { return importTargetName; }
    }

    public DataType DataType
    {
      get { return dataType; }
    }

    public SupportedMeasurements Measurements
    {
      get { return measurements; }
    }

    public int Priority
    {
      get { return priority; }
    }

    public ImportTargetKnownType KnownType
    {
      get { return importTargetKnownType; }
    }

    public string DefaultValueBase
    {
      get { return defaultValueBase; }
    }
  }


  class FieldMatrixTargetCollection : IImportTargetCollection, IImportTarget
  {
    private readonly SupportedMeasurements measurements;
    private readonly int count;
    private readonly ImportTargetKnownType importTargetKnownType = ImportTargetKnownType.FieldData;

    public FieldMatrixTargetCollection(SupportedMeasurements measurements, int count)
    {
      this.measurements = measurements;
      this.count = count;
    }

    public string ImportTargetName { get { return "Field Data"; } }

    public DataType DataType { get { return DataType.ListNumeric; } }

    public int Priority { get { return 0; } }

    public ImportTargetKnownType KnownType { get { return importTargetKnownType; } }

    public SupportedMeasurements Measurements { get { return measurements; } }

    public int Count { get { return count; } }

    /// <summary>
    /// Targets are built lazily and anew on each enumeration, with indices 0 to Count - 1; a Count
    /// of 3 yields indices 0, 1 and 2, and a Count of zero or less yields none.
    /// </summary>
    public IEnumerable<IImportTarget> Targets
    {
      get
      {
        for (var i = 0; i < Count; ++i)
          // this assumes that array of field matrices is always sequential
          yield return new FieldMatrixImportTarget(this, i);
      }
    }
  }


  /// <summary>
  /// A measurements-typed target whose name is supplied by the caller.
  /// </summary>
  class NamedImportTarget : IImportTarget
  {
    private readonly string importTargetName;

    public NamedImportTarget(string name, SupportedMeasurements measurements)
    {
      importTargetName = name;
      Measurements = measurements;
    }

    public string ImportTargetName { get { return importTargetName; } }

    public DataType DataType { get { return DataType.Measurements; } }

    public SupportedMeasurements Measurements { get; }

    public int Priority { get { return 0; } }

    public ImportTargetKnownType KnownType { get { return ImportTargetKnownType.Measurements; } }
  }


  class ParamEntryImportTarget : IImportTarget
  {
    private readonly string importTargetName;

    public ParamEntryImportTarget(string name, ParamEntryDetails entry, bool alwaysAppendTitle)
    {
      var formattedName = string.Concat(name, " - ", entry.NameTitle);

      Entry = entry;

      // With name "Gain" and title "gain", the result is "Gain", because the names match
      // regardless of case. With title "Offset" it becomes "Gain - Offset". When alwaysAppendTitle
      // is true it is always "Gain - " plus the title.
      importTargetName = alwaysAppendTitle
                         ? formattedName
                         : name.Equals(entry.NameTitle, StringComparison.OrdinalIgnoreCase) // skip patched names
                           ? name
                           : formattedName;

      DataType = DataType.SingleNumeric;
      // Entry targets carry single numeric values and no measurements.
      Measurements = null;
    }

    public string ImportTargetName { get { return importTargetName; } }

    public DataType DataType { get; }

    public SupportedMeasurements Measurements { get; }

    public int Priority { get { return 0; } }

    public ImportTargetKnownType KnownType { get { return ImportTargetKnownType.Entry; } }

    public ParamEntryDetails Entry { get; }
  }
}
