/*
 * Turns a parameter table's data type and its layout into what a table view shows: whether rows
 * repeat, the value column title, decimal precision, row labels, and sample colors and names. Each
 * type-based helper casts the nullable Type to assaySectionParamTableDataType. When Type is null
 * or not listed, it falls back to false, empty text, 0 or a default. ExecuteSmartDataResize fits
 * stored values to a requested row count, padding with a default chosen from the same type.
 */
#region NS

using System;
using System.Collections.Generic;
using System.Linq;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;

using cl = System.Windows.Media.Colors;

#endregion

namespace NormeRex.Data.Helpers
{
	/// <summary>
	///   Class ParamTableDetailsExtensions - extension methods to support viewmodel.
	/// </summary>
	public static class ParamTableDetailsExtensions
	{
		#region Consts

		/// <summary>
		/// These act as string.Format patterns with the 1-based row number as argument. Only
		/// DefaultTableValueForNull uses that number, giving for example Unknown3 for the third
		/// row.
		/// </summary>
		public const string DefaultTableValue = "";
		public const string DefaultTableValueForNull = "Unknown{0}";
		public const string DefaultTableValueForTransforms = "1";

		#endregion

		#region Methods

		public static bool GetEnableRepeat(this ParamTableDetails details)
		{
			// Only dilution-factor and relative-dose-dilution tables allow repeat; a null Type
			// gives false.
			if (details.Type != null)
				switch ((assaySectionParamTableDataType) details.Type)
				{
					case assaySectionParamTableDataType.RelativeDoseDilution:
					case assaySectionParamTableDataType.DilutionFactors:
						return true;
				}

			return false;
		}

		public static string GetTableValueName(this ParamTableDetails details)
		{
			if (details.Type != null)
				switch ((assaySectionParamTableDataType) details.Type)
				{
					case assaySectionParamTableDataType.DilutionFactors:
						return "Dilution Factor";
					case assaySectionParamTableDataType.RelativeDoseDilution:
						return "Relative Dose Dilution";
					case assaySectionParamTableDataType.StandardConcs:
						return "Concentration";
					case assaySectionParamTableDataType.Dose:
						return "Dose";
				}

			return string.Empty;
		}

		/// <summary>
		///   Gets the number formatting precision.
		/// </summary>
		/// <returns> Int32. </returns>
		public static int GetNumberFormattingPrecision(this ParamTableDetails details)
		{
			// Dilution factors and untyped tables fall through to 0 decimals.
			if (details.Type != null)
				switch ((assaySectionParamTableDataType) details.Type)
				{
					case assaySectionParamTableDataType.StandardConcs:
					case assaySectionParamTableDataType.Dose:
					case assaySectionParamTableDataType.RelativeDoseDilution:
						return 5;
				}

			return 0;
		}

		/// <summary>
		/// Numbers names per sample type from 1. For example, a type named Std with a total of 2,
		/// followed by one named Unk with a total of 1, gives Std1, Std2, Unk1. A type id missing
		/// from SampleTypes gets bare numbers, and Enumerable.Range throws on a negative total.
		/// </summary>
		public static IEnumerable<string> BuildSampleNames(this Layout.LayoutDetails.Layout layout, int numContainers)
		{
			var result = new List<string>();

			foreach (var sampleTypeId in layout.UsedSampleTypeIds)
			{
				var sampleType = layout.SampleTypes.FirstOrDefault(_ => _.Id == sampleTypeId);
				var sampleName = sampleType != null ? sampleType.Name : DefaultTableValue;

				var total = layout.CountTotal(sampleTypeId, numContainers, LayoutRowCountMeaning.LayoutGroups);

				result.AddRange(Enumerable.Range(1, total).Select(_ => $"{sampleName}{_}"));
			}

			return result;
		}

		public static string GetAssociatedSampleColor(this ParamTableDetails details, Layout.LayoutDetails.Layout layout)
		{
			// A null layout yields the string form of white rather than null, unlike
			// GetAssociatedSampleName.
			if (layout == null) return cl.White.ToString();

			var typeId = details.TypeId;
			var sampleTypeColorName = layout.GetSampleTypeColorName(typeId);

			return sampleTypeColorName;
		}

		public static string GetAssociatedSampleName(this ParamTableDetails details, Layout.LayoutDetails.Layout layout)
		{
			if (layout == null) return null;

			var typeId = details.TypeId;
			var sampleType = layout.SampleTypes.FirstOrDefault(_ => _.Id == typeId);
			var sampleName = sampleType?.Name;

			return sampleName;
		}

		public static string BuildLeftColumnData(this ParamTableDetails details)
		{
			// A non-null Sequence wins even if its NameBase is null. That null, like an empty
			// NameBase, comes back as an empty string.
			var leftColumnData = details.Sequence != null ? details.Sequence.NameBase : details.NameBase ?? DefaultTableValue;

			if (string.IsNullOrEmpty(leftColumnData))
			{
				return "";
			}

			return leftColumnData;
		}

		public static string[] ExecuteSmartDataResize(this ParamTableDetails details, string[] sourceData, int numRows)
		{
			var defaultValueFormat = GetDefaultTableValueFormat(details);

			return ExecuteSmartDataResize(sourceData, defaultValueFormat, numRows);
		}

		public static string[] ExecuteSmartDataResize(this string[] sourceData, string defaultValueFormat, int numRows)
		{
			if (sourceData == null)
				throw new ArgumentNullException(nameof(sourceData));

			var result = new string[numRows];

			// Longer sources are truncated; shorter ones keep every value and pad the tail. For
			// example, ["a","b"] resized to 4 rows with "Unknown{0}" gives a, b, Unknown3,
			// Unknown4, and with "1" the padding is 1, 1.
			if (numRows <= sourceData.Length)
				Array.Copy(sourceData, 0, result, 0, numRows);
			else
			{
				Array.Copy(sourceData, 0, result, 0, sourceData.Length);

				for (var index = sourceData.Length; index < numRows; index++)
					result[index] = string.Format(defaultValueFormat, index + 1);
			}

			return result;
		}

		private static string GetDefaultTableValueFormat(this ParamTableDetails details)
		{
			// Untyped tables pad with numbered Unknown labels, transform-like tables with 1, and
			// other types with empty strings.
			if (details.Type == null)
				return DefaultTableValueForNull;

			switch ((assaySectionParamTableDataType) details.Type)
			{
				case assaySectionParamTableDataType.Dose:
				case assaySectionParamTableDataType.DilutionFactors:
				case assaySectionParamTableDataType.RelativeDoseDilution:
				case assaySectionParamTableDataType.StandardConcs:
					return DefaultTableValueForTransforms;

				default:
					return DefaultTableValue;
			}
		}

		#endregion

		/// <summary>
		/// The sample types the table holds rows for: those given to a sample IDs table, else the
		/// table's own type.
		/// </summary>
		public static int[] GetSampleIdsTypes(this ParamTableDetails details)
		{
			// A set TypeIds array is returned itself, not a copy.
			return details.TypeIds ?? new[] { details.TypeId };
		}
	}
}
