/*
 * Holds display data for one matrix, plus per-container overrides of its name, units and
 * table-inclusion flags. A dictionary keyed by container index holds a DefaultContainerIndex
 * entry, built in the constructor from the name and matrixSetting.ReportContents. Other entries
 * are created lazily by AddOrUpdateContainerInformation as copies of that default.
 * GetContainerMatrixInfo falls back to the default for unknown containers, and DeepClone copies
 * every entry so the clone can be changed independently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;

namespace NormeRex.Data.MatrixTransform
{
    /// <summary>
    /// providing data for the visualization of a matrix inside the matrix transform analysis
    /// </summary>
    /// <remarks>
    /// inherits from <see cref="MarshalByRefObject"/> to make sure it can interact with the plugins that are loaded into
    /// other app domains.
    /// </remarks>
    public class MatrixInfo:MarshalByRefObject
    {
        public MatrixInfo(int index, string name, MatrixType type, MatrixSettings matrixSetting, string xAxisTitle = "X", string yAxisTitle = "Y",string customFlagLabel=null, bool xAxisIsTime=false, AxisTimeScale? timeScale = null, MatrixFieldType fieldType = MatrixFieldType.String, bool isRaw = false)
        {
            Index = index;
            Type = type;
            MatrixSetting = matrixSetting;
            IsRaw = isRaw;
            XAxisTitle = xAxisTitle;
            YAxisTitle = yAxisTitle;
            CustomFlagLabel = customFlagLabel;
            XAxisIsTime = xAxisIsTime;
            TimeScale = timeScale;
            FieldType = fieldType;
            // Seeds the default container from the settings; a null Units becomes an empty string,
            // so the default starts with non-null Units.
            var definition=new ContainerMatrixInfo()
            {
                IncludeInMatrixTablesSpecified = matrixSetting.ReportContents.IncludeInMatrixTablesSpecified,
                IncludeInMatrixTables = matrixSetting.ReportContents.IncludeInMatrixTables,
                IncludeInSampleTablesSpecified = matrixSetting.ReportContents.IncludeInSampleTablesSpecified,
                IncludeInSampleTables = matrixSetting.ReportContents.IncludeInSampleTables,
                Name = name,
                Units = matrixSetting.Units??String.Empty,
            };
            
            // Replaces the field's initial dictionary; the default entry must exist from here on,
            // since Name, copies and fallbacks all read it.
            _matrixContainerDefinition = new Dictionary<int, ContainerMatrixInfo>() { { DefaultContainerIndex, definition } };
        }

        public const string DefaultMatrixUnits = "..";
        public const int DefaultContainerIndex = -1;

        readonly Dictionary<int,ContainerMatrixInfo> _matrixContainerDefinition=new Dictionary<int, ContainerMatrixInfo>();
        public int Index { get; }
        public string Name => _matrixContainerDefinition[DefaultContainerIndex].Name;
        public MatrixType Type { get; }
        public MatrixSettings MatrixSetting { get; }
        public string XAxisTitle { get; }
        public string YAxisTitle { get; }
        public string CustomFlagLabel { get; }

        public bool XAxisIsTime { get; }

        public AxisTimeScale? TimeScale { get; }
        public MatrixFieldType FieldType { get; }
        public bool IsRaw { get; }

        /// <summary>
        /// Yields one pair per stored container, including the DefaultContainerIndex entry keyed
        /// -1.
        /// </summary>
        public IEnumerable<KeyValuePair<int, string>> MatrixUnits =>_matrixContainerDefinition.Select(c => new KeyValuePair<int, string>(c.Key, c.Value.Units));

        /// <summary>
        /// Non-empty name and units and non-null flags override the stored values, while null or
        /// empty arguments leave them unchanged, so units cannot be reset to empty here. For
        /// example, with default Name "Temp" and Units "", calling this with containerIndex 2 and
        /// units "mm" creates entry 2 with Name "Temp", Units "mm" and the default's flags.
        /// </summary>
        public void AddOrUpdateContainerInformation(int containerIndex, string name=null, string units=null, bool? includeInSampleTables=null, bool? includeInMatrixTables = null)
        {
            // Updating DefaultContainerIndex edits the default in place, which changes later
            // copies but not containers already copied.
            if (containerIndex != DefaultContainerIndex)
            {
                if (!_matrixContainerDefinition.ContainsKey(containerIndex))
                {
                   _matrixContainerDefinition.Add(containerIndex,_matrixContainerDefinition[DefaultContainerIndex].CreateCopy()); 
                }
            }
            if(!String.IsNullOrEmpty(name))
                _matrixContainerDefinition[containerIndex].Name = name;

            if (!string.IsNullOrEmpty(units))
                _matrixContainerDefinition[containerIndex].Units = units;

            if (includeInSampleTables != null)
            {
                // Setting a value also marks it specified, so an explicit false stays
                // distinguishable from not given.
                _matrixContainerDefinition[containerIndex].IncludeInSampleTablesSpecified = true;
                _matrixContainerDefinition[containerIndex].IncludeInSampleTables = (bool)includeInSampleTables;
            }


            if (includeInMatrixTables != null)
            {
                _matrixContainerDefinition[containerIndex].IncludeInMatrixTablesSpecified = true;
                _matrixContainerDefinition[containerIndex].IncludeInMatrixTables = (bool)includeInMatrixTables;
            }
        }

        /// <summary>
        /// Unknown indexes get the default object itself, not a copy, so changing the returned
        /// object alters the default.
        /// </summary>
        public ContainerMatrixInfo GetContainerMatrixInfo(int containerIndex)
        {
            if (_matrixContainerDefinition.ContainsKey(containerIndex))
                return _matrixContainerDefinition[containerIndex];
            return _matrixContainerDefinition[DefaultContainerIndex];
        }

        public ContainerMatrixInfo Default => GetContainerMatrixInfo(DefaultContainerIndex);


        public MatrixInfo DeepClone()
        {
            // The constructor rebuilds a default from MatrixSetting, whose reference is shared
            // with this instance; the loop then overwrites it and adds every container as a copy
            // carrying later updates.
            var clone = new MatrixInfo(Index, Name, Type, MatrixSetting, XAxisTitle, YAxisTitle, CustomFlagLabel, XAxisIsTime, TimeScale, FieldType, IsRaw);
            foreach (var container in _matrixContainerDefinition)
            {
                clone._matrixContainerDefinition[container.Key] = container.Value.CreateCopy();
            }

            return clone;
        }
    }
    public class ContainerMatrixInfo
    {

        public ContainerMatrixInfo()
        {
            Units = string.Empty;
            Name = string.Empty;
        }
        public string Units { get; set; }
        public string Name { get; set; }
        public bool IncludeInSampleTables { get; set; }

        public bool IncludeInSampleTablesSpecified { get; set; }

        public bool IncludeInMatrixTables { get; set; }

        public bool IncludeInMatrixTablesSpecified { get; set; }

        /// <summary>
        /// Copies all six properties into a new object; the strings are shared, but strings are
        /// immutable.
        /// </summary>
        public ContainerMatrixInfo CreateCopy()
        {
            return new ContainerMatrixInfo()
            {
                Units = Units,
                Name = Name,
                IncludeInSampleTables = IncludeInSampleTables,
                IncludeInSampleTablesSpecified = IncludeInSampleTablesSpecified,
                IncludeInMatrixTables = IncludeInMatrixTables,
                IncludeInMatrixTablesSpecified = IncludeInMatrixTablesSpecified

            };
        }
    }
}
