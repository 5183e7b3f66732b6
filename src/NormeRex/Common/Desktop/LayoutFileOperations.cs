namespace NormeRex.Common.Desktop
{
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using NormeRex.Data;
	using NormeRex.Data.Xml;
	using System.Windows.Controls;

	/// <summary>
	/// A set of helper methods for performing operations on Sample Layout Files
	/// </summary>
	public static class LayoutFileOperations
	{
		/// <summary>
		/// Retrieves a dictionary from user layout and its file paths from given folder path.
		/// </summary>
		/// <param name="directoryPath">The path to the directory where layout files reside.</param>
		/// <returns>A dictionary with user layout as a key and file path as value.</returns>
		public static Dictionary<UserLayoutType, string> ImportUserLayouts(string directoryPath)
		{
			var toReturn = new Dictionary<UserLayoutType, string>();
			// A missing, null or empty path yields an empty dictionary instead of an exception.
			if (string.IsNullOrEmpty(directoryPath) || !Directory.Exists(directoryPath))
			{
				// Return an empty dictionary. Could happen if the user deletes the layout directory.
				// Crash prevention
				return toReturn;
			}

			var layoutFiles = Directory.GetFiles(directoryPath, "*.assay-samplelayout");

			for (var iterator = 0; iterator < layoutFiles.Length; iterator++)
			{
				var fullFilePath = layoutFiles[iterator];
				// Files that fail to deserialize come back null and are skipped.
				var layout = ModelSerializer.DeserializeFile<UserLayoutType>(fullFilePath, true);
				if (layout != null)
				{
					// Add throws on a duplicate key, so two files yielding equal layouts under the
					// type's equality would fail the whole import.
					toReturn.Add(layout, fullFilePath);
				}
			}

			return toReturn;
		}

		/// <summary>
		/// Gets a string in XML format of Layout Editor Population class
		/// </summary>
		/// <param name="layoutParameters">Layout parameters used to built a payload xml.</param>
		/// <param name="isMultipleMode">Specifies whether layout is intended for single plate or rack/multiple</param>
		/// <returns>string that represents an xml with desired layout parameters</returns>
		public static string GetConfigLayoutPopulation(this assayLayouts layoutParameters,
		    bool isMultipleMode)
		{
			var sampleTypes = layoutParameters.SampleTypes;

			// Explicit calibrator IDs win over those derived from the sample types. Whether either
			// is non-empty decides SelectCalibratorsPerContainer.
			var calibratorIdsCsv = !string.IsNullOrEmpty(layoutParameters.CalibratorIds) ? layoutParameters.CalibratorIds
				: UserLayoutHelpers.GetCalibratorIdsCsv(layoutParameters.SampleTypes);
			var multiplePlateMode = "ThumbsVertical";

			var layoutPopulation = new LayoutEditorPopulation
			{
				SampleTypes = sampleTypes,
				Height = (sbyte)layoutParameters.Height,
				Width = (sbyte)layoutParameters.Width,
				Default = UserLayoutHelpers.GetCsvLayout(layoutParameters, 0),
				IsMultiple = isMultipleMode,
				EraseOnly = layoutParameters.EraseOnly,
				RackMode = false,
				ContainerName = "Plate",
				MultipleLayout = multiplePlateMode,
				GroupCalibratorTypes = false,
				SelectCalibratorsPerContainer = !string.IsNullOrEmpty(calibratorIdsCsv),
				GroupNumbering = "Absolute",
				Rules = UserLayoutHelpers.ToPopulationRules(layoutParameters.Rules)
			};

			return ModelSerializer.SerializeToString(layoutPopulation);
		}
	}
}
