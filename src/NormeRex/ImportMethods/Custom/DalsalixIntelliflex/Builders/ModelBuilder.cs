/*
 * Turns a header row into one data model per recognised column, then passes each later data row to
 * those models. ReadHeader checks every header cell against the common headers plus any extra
 * ones. Each match creates a model that is told its column index. The models are kept only if
 * ValidateRequiredModels passes and the measurement columns form consistent region sets. ReadRow
 * and GetModels use that stored list. Until a ReadHeader call succeeds, the list is null and
 * ReadRow throws.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.SupportedHeaders;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Utility;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Builders
{
	public partial class ModelBuilder
	{
		public ModelBuilder(IEnumerable<ISupportedHeader> additionalHeaders)
		{
			AdditionalHeaders = additionalHeaders;
		}

		protected IEnumerable<ISupportedHeader> AdditionalHeaders { get; }

		/// <summary>
		/// Being expression-bodied, this re-runs Union on every access, and a null
		/// AdditionalHeaders counts as an empty set.
		/// </summary>
		private IEnumerable<ISupportedHeader> SupportedHeaders => CommonHeaders.Union(AdditionalHeaders ?? new ISupportedHeader[] { });

		private IEnumerable<ISupportedHeader> CommonHeaders { get; } = new ISupportedHeader[]
																	   {
																		   new MetaDataHeader("MODEL NAME"),
																		   new MetaDataHeader("INSTRUMENT TYPE"),
																		   new MetaDataHeader("SERIAL NUMBER"),
																		   new MetaDataHeader("SOFTWARE VERSION"),
																		   new MetaDataHeader("CALIBRATION STATE"),
																		   new MetaDataHeader("CALIBRATION LOT"),
																		   new MetaDataHeader("CALIBRATION LOT EXPIRATION"),
																		   new MetaDataHeader("CALIBRATION LOT EXPIRED"),
																		   new MetaDataHeader("CALIBRATION TIMESTAMP"),
																		   new MetaDataHeader("VERIFICATION STATE"),
																		   new MetaDataHeader("VERIFICATION LOT"),
																		   new MetaDataHeader("VERIFICATION LOT EXPIRATION"),
																		   new MetaDataHeader("VERIFICATION LOT EXPIRED"),
																		   new MetaDataHeader("VERIFICATION TIMESTAMP"),
																		   new MetaDataHeader("FLUIDICS VER STATE"),
																		   new MetaDataHeader("FLUIDICS VER LOT"),
																		   new MetaDataHeader("FLUIDICS VER LOT EXPIRATION"),
																		   new MetaDataHeader("FLUIDICS VER LOT EXPIRED"),
																		   new MetaDataHeader("FLUIDICS VER TIMESTAMP"),
																		   new PlateNameHeader("PLATE NAME"),
																		   new MetaDataHeader("PLATE STATUS"),
																		   new MetaDataHeader("PLATE START"),
																		   new MetaDataHeader("PLATE END"),
																		   new MetaDataHeader("DESCRIPTION"),
																		   new PlateGeometryHeader("PLATE GEOMETRY", isRequiredForCompatibility: true),
																		   new MetaDataHeader("PLATE TYPE NAME"),
																		   new MetaDataHeader("SAMPLE VOLUME"),
																		   new MetaDataHeader("UPTAKE VOLUME"),
																		   new MetaDataHeader("PANEL NAME"),
																		   new MetaDataHeader("DD GATE LOW"),
																		   new MetaDataHeader("DD GATE HIGH"),
																		   new MetaDataHeader("PLATE HEATER TEMP"),
																		   new MetaDataHeader("BEAD TYPE"),
																		   new MetaDataHeader("OPERATING MODE"),
																		   new PositionsHeader("WELL LOCATION", isRequiredForCompatibility: true),
																		   new AnalyteNameHeader($"{Utility.Constants.RegionRegExPattern} {Utility.Constants.ReporterRegExPattern} ANALYTE")
																	   };

		/// <summary>
		/// Holds the models from the last successful ReadHeader; a failed call leaves the earlier
		/// list in place.
		/// </summary>
		private IReadOnlyList<IDataModel> _models;

		public bool ReadHeader(string[] headerLine)
		{
			var positions = new List<ISupportedHeader>();
			var models = new List<IDataModel>();

			for (var i = 0; i < headerLine.Length; i++)
			{
				var header = headerLine[i];

				// A cell that matches more than one supported header produces a model, and a
				// positions entry, for each match.
				foreach (var supportedHeader in SupportedHeaders)
				{
					if (supportedHeader.IsMatch(header))
					{
						models.Add(supportedHeader.CreateDataModel(header, i));
						positions.Add(supportedHeader);
					}
				}
			}

			// The && short-circuits, so the matrix check runs only after the required-header check
			// passes.
			var success = ValidateRequiredModels(positions) &&
						  ValidateMatrixConsistency(models.OfType<MeasurementDataModel>());

			if (success)
			{
				_models = models;
			}

			return success;
		}

		public void ReadRow(string[] dataLine)
		{
			foreach (var model in _models)
			{
				model.ReadValue(dataLine);
			}
		}

		public IReadOnlyList<IDataModel> GetModels()
		{
			return _models;
		}

		private bool ValidateMatrixConsistency(IEnumerable<MeasurementDataModel> models)
		{
			// Measurement columns are grouped by RegionUIndex; groups appear in the order their
			// first column appears in the header row.
			var activeRegionSets = models.GroupBy(x => x.RegionUIndex).ToArray();

			switch (activeRegionSets.Length)
			{
				// A header row without any measurement column fails, even if all required headers
				// are present.
				case 0:
					return false;

				case 1:
					return true;
			}
			// confirm data set consistency
			var activeRegionsArray = activeRegionSets[0].ToArray();

			// Every other group must hold as many models as the first group, with the same names
			// in the same order. For example, groups {A,B} and {A,B} pass, while {A,B} and {B,A}
			// fail at j = 0.
			for (var i = 1; i < activeRegionSets.Length; i++)
			{
				if (activeRegionSets[0].Count() != activeRegionSets[i].Count())
				{
					return false;
				}

				var iActiveRegionArray = activeRegionSets[i].ToArray();

				for (var j = 0; j < activeRegionSets[0].Count(); j++)
				{
					if (activeRegionsArray[j].Name != iActiveRegionArray[j].Name)
					{
						return false;
					}
				}
			}

			return true;
		}
	}
}
