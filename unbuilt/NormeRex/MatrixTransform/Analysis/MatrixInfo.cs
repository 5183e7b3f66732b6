/*
 * Describes one matrix of an analysis: a fixed index, type, settings and axis titles, plus a name,
 * units and table-inclusion settings for each container. A default entry under key -1 is built
 * from the constructor's name and report settings. AddOrUpdateContainerInformation copies that
 * default for a new container before applying overrides, and lookups for unknown containers fall
 * back to it.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.Analysis
{
	public class MatrixInfo
	{
		public const string DefaultMatrixUnits = "..";
		public const int DefaultContainerIndex = -1;
		
		private readonly Dictionary<int, ContainerMatrixInfo> _containersMatrixInfo;

		public int Index { get; }
		/// <summary>
		/// Name always comes from the default entry, so names set for specific containers do not
		/// change it.
		/// </summary>
		public string Name => _containersMatrixInfo[DefaultContainerIndex].Name;
		public assayMatrixType Type { get; }
		public MatrixSettings MatrixSetting { get; }
		public string XAxisTitle { get; }
		public string YAxisTitle { get; }
		public string CustomFlagLabel { get; }

		/// <summary>
		/// Lists the units of every stored entry, including the default under key -1, whose units
		/// start as an empty string.
		/// </summary>
		public IEnumerable<KeyValuePair<int, string>> MatrixUnits => _containersMatrixInfo.Select(x => new KeyValuePair<int, string>(x.Key, x.Value.Units));

		public MatrixInfo(int index, string name, assayMatrixType type, MatrixSettings matrixSetting, string xAxixTitle = "X", string yAxixTitle = "Y", string customFlagLabel = null)
		{
			Index = index;
			Type = type;
			MatrixSetting = matrixSetting;
			XAxisTitle = xAxixTitle;
			YAxisTitle = yAxixTitle;
			CustomFlagLabel = customFlagLabel;
			var ContainerMatrixInfo = new ContainerMatrixInfo
			{
				IncludeInMatrixTablesSpecified = matrixSetting.ReportContents.IncludeInMatrixTablesSpecified,
				IncludeInMatrixTables = matrixSetting.ReportContents.IncludeInMatrixTables,
				IncludeInSampleTablesSpecified = matrixSetting.ReportContents.IncludeInSampleTablesSpecified,
				IncludeInSampleTables = matrixSetting.ReportContents.IncludeInSampleTables,
				Name = name
			};

			_containersMatrixInfo = new Dictionary<int, ContainerMatrixInfo>
			{
				{ DefaultContainerIndex, ContainerMatrixInfo }
			};
		}

		public void AddOrUpdateContainerInformation(int containerIndex, string name = null, string units = null, bool? includeInSampleTables = null, bool? includeInMatrixTables = null)
		{
			// A new container starts as a copy of the default, so passing only units "mg" keeps
			// the default's name and inclusion flags. Passing DefaultContainerIndex edits the
			// default itself, which only containers added afterwards inherit.
			if (containerIndex != DefaultContainerIndex && !_containersMatrixInfo.ContainsKey(containerIndex))
				_containersMatrixInfo.Add(containerIndex, _containersMatrixInfo[DefaultContainerIndex].CreateCopy());

			// A null or empty name or units leaves the stored value unchanged.
			if (!string.IsNullOrEmpty(name))
				_containersMatrixInfo[containerIndex].Name = name;

			if (!string.IsNullOrEmpty(units))
				_containersMatrixInfo[containerIndex].Units = units;

			// A supplied bool also marks the setting as specified.
			if (includeInSampleTables.HasValue)
			{
				_containersMatrixInfo[containerIndex].IncludeInSampleTablesSpecified = true;
				_containersMatrixInfo[containerIndex].IncludeInSampleTables = includeInSampleTables.Value;
			}

			if (includeInMatrixTables.HasValue)
			{
				_containersMatrixInfo[containerIndex].IncludeInMatrixTablesSpecified = true;
				_containersMatrixInfo[containerIndex].IncludeInMatrixTables = includeInMatrixTables.Value;
			}
		}

		public ContainerMatrixInfo GetContainerMatrixInfo(int containerIndex)
		{
			return _containersMatrixInfo.ContainsKey(containerIndex) ? _containersMatrixInfo[containerIndex] : _containersMatrixInfo[DefaultContainerIndex];
		}

		public ContainerMatrixInfo Default => GetContainerMatrixInfo(DefaultContainerIndex);
	}
}
