/*
 * Holds the settings of one parameter table and builds them in three ways: by copying an
 * XML-deserialized assaySectionParamTable, by generating the fixed sample-ID table, or by parsing
 * a semicolon-separated settings string. The copying constructor resolves optional XML values,
 * turning unspecified ones into null or fixed defaults. It also picks titles, a count meaning and
 * a sample type id from the data type, and converts the sequence into a ParamTableSequence. The
 * sample-ID factories send a generated table through that same constructor and then adjust the
 * result. Parse fills a blank instance field by field and leaves whatever it does not mention at
 * its default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using NormeRex.Data.Helpers;
using NormeRex.Data.Xml;

namespace NormeRex.Data
{
	public class ParamTableDetails: ISampleSpecs, ITransformParameterHeader
	{
		public ParamTableDetails () { }

		/// <summary>
		/// Tables read from XML get the General rule; only CreateSampleIds passes SampleIds through
		/// the private constructor.
		/// </summary>
		public ParamTableDetails (assaySectionParamTable paramTable): this (paramTable, SampleTypeRule.General) {}

		private ParamTableDetails (assaySectionParamTable paramTable, SampleTypeRule rule)
		{
			Id = paramTable.id;
			// Each optional XML value is checked against its Specified flag, so an absent
			// TransNum, DataType or ShowTipBox becomes null rather than the schema default, and an
			// absent SeriesRepeatDefault becomes 0.
			TransNum = paramTable.TransNumSpecified ? paramTable.TransNum : default(byte?);
			Description = paramTable.Description;
			NumRows = paramTable.NumRows;
			Type = paramTable.DataTypeSpecified ? paramTable.DataType : default (assaySectionParamTableDataType?);
			NameTitle = GetNameTitle (paramTable);
			DataTitle = GetDataTitle (paramTable);
			TipBoxText = paramTable.TipBoxText;
			NameBase = paramTable.NameBase;
			Names = paramTable.Names;
			Data = paramTable.Data;
			SeriesRepeatDefault = paramTable.SeriesRepeatDefaultSpecified ? paramTable.SeriesRepeatDefault : 0;
			//Test for null first here otherwise a auto default is applied by schema.
			IsReadOnly = paramTable.ReadOnlySpecified && paramTable.ReadOnly;
			Sequence = ToParamTableSequence (paramTable.Sequence);
			MtaXPath = paramTable.MtaXPath;
			ShowTipBox = paramTable.ShowTipBoxSpecified ? paramTable.ShowTipBox : default(bool?);
			// TypeId depends on both the sequence and the data type; ToSampleTypeId decides which
			// of the two wins.
			TypeId = ToSampleTypeId (paramTable);
			Rule = rule;
			CountMeaning = ToCountMeaning (paramTable);
		}

		/// <summary>
		/// Dose tables count maximum replicates per layout; every other data type counts layout
		/// groups.
		/// </summary>
		private LayoutRowCountMeaning ToCountMeaning (assaySectionParamTable paramTable)
		{
			return paramTable.DataType == assaySectionParamTableDataType.Dose
				       ? LayoutRowCountMeaning.LayoutMaxReplicates
				       : LayoutRowCountMeaning.LayoutGroups;
		}

		/// <summary>
		/// Passes the table's own title to StringHelpers.GetValueOrDefault together with a fallback
		/// title chosen by data type.
		/// </summary>
		private static string GetNameTitle (assaySectionParamTable paramTable)
		{
			return GetValueOrDefault (paramTable.NameTitle, GetTitleName (paramTable.DataType));
		}

		private static string GetDataTitle (assaySectionParamTable paramTable)
		{
			return GetValueOrDefault (paramTable.DataTitle, GetDataName (paramTable.DataType));
		}

		/// <summary>
		/// Only DilutionFactors has a built-in name title, "Sample"; every other type yields an
		/// empty string.
		/// </summary>
		private static string GetTitleName (assaySectionParamTableDataType type)
		{
			string defaultValue;			
			switch (type)
			{
				case assaySectionParamTableDataType.DilutionFactors:
					defaultValue = "Sample";
					break;
				default:
					defaultValue = "";
					break;
			}
			return defaultValue;
		}
		
		/// <summary>
		/// Mirrors GetTitleName for the data column: "Factor" for DilutionFactors, empty for every
		/// other type.
		/// </summary>
		private static string GetDataName (assaySectionParamTableDataType type)
		{
			string defaultValue;
			switch (type)
			{
				case assaySectionParamTableDataType.DilutionFactors:
					defaultValue = "Factor";
					break;
				default:
					defaultValue = "";
					break;
			}
			return defaultValue;
		}

		private static string GetValueOrDefault (string value, string defaultValue)
		{
			return StringHelpers.GetValueOrDefault (value, defaultValue);
		}

		/// <summary>
		/// An absent sequence stays null. A missing Divisor becomes 1 rather than the schema
		/// default, and the other fields are copied as given.
		/// </summary>
		private static ParamTableSequence ToParamTableSequence (assaySectionParamTableSequence sequence)
		{
			if (sequence == null) return null;
			return new ParamTableSequence
				       {
					       NameBase = sequence.NameBase,
					       DataBase = sequence.DataBase,
					       Factor = sequence.Factor,
					       Divisor = sequence.DivisorSpecified ? sequence.Divisor : 1,
					       Increment = sequence.Increment
				       };
		}
		
		/// <summary>
		/// A positive LayoutAssociatedTypeId on the sequence takes precedence; otherwise the id
		/// comes from the data type, or from no type when DataType is unspecified. For example, a
		/// Dose table with no sequence gets 2, and the same table whose sequence has
		/// LayoutAssociatedTypeId 7 gets 7.
		/// </summary>
		private int ToSampleTypeId (assaySectionParamTable paramTable)
		{
			var sequence = paramTable.Sequence;
			if (sequence != null)
			{
				if (sequence.LayoutAssociatedTypeId > 0) return paramTable.Sequence.LayoutAssociatedTypeId;
			}

			var type = paramTable.DataTypeSpecified ? paramTable.DataType : default (assaySectionParamTableDataType?);
			return DataTypeToSampleTypeId (type);
		}

		/// <summary>
		/// Dose maps to 2; RecoveryFactors, ResultContribution and DilutionFactors map to 5; any
		/// other known type maps to 0; an unspecified type also maps to 5.
		/// </summary>
		private static int DataTypeToSampleTypeId (assaySectionParamTableDataType? dataType)
		{
			if (dataType.HasValue)
			{
				switch (dataType.Value)
				{
					case assaySectionParamTableDataType.Dose:
						return 2;
					case assaySectionParamTableDataType.RecoveryFactors:
					case assaySectionParamTableDataType.ResultContribution:
					case assaySectionParamTableDataType.DilutionFactors:
						return 5;
					default:
						return 0;
				}
			}
			return 5;
		}		

		public string Id { get; set; }
		public byte? TransNum { get; set; }
		public string Description { get; }
		public int NumRows { get; }
		public string NameTitle { get; set; }
		public string DataTitle { get; set; }
		public bool? ShowTipBox { get; }
		public string TipBoxText { get; }
		public string NameBase { get; set; }
		public assaySectionParamTableDataType? Type { get; set; }
		public int SeriesRepeatDefault { get; }
		public string Names { get; }
		public string Data { get; set; }
		public ParamTableSequence Sequence { get; set; }
		public bool IsReadOnly { get; }
		public LayoutRowCountMeaning CountMeaning { get; set; }
		public SampleTypeRule Rule { get; }
		public string MtaXPath { get; }
		public bool AutoResolveSequence { get; set; }
		public int TypeId { get; private set; }
		public int[] TypeIds { get; set; }
		public bool SeriesDisabled { get; set; }
		public string NameInline { get; set; }
		public string DataInline { get; set; }

		/// <summary>
		/// Compares against the fixed id that CreateSampleIdsTable assigns; Parse gives each
		/// instance a fresh GUID, so a freshly parsed instance does not match.
		/// </summary>
		public bool IsSampleIds => Id == SampleIdsTableId;
		const string SampleIdsTableId = "EEF40E99-7651-4941-BB2E-142EA39CE1E6";
		private const string SampleIdsTitle = "Sample";
		private const string SampleIdsDataTitle = "ID";
		private const int SampleIdsType = 5;
		private const string SampleIdsBaseName = "Unknown";

		/// <summary>
		/// Replaces the generated table's type id and the sequence's base name with those of the
		/// sample type; a null sample type keeps the defaults. Sequence cannot be null here because
		/// CreateSampleIdsTable always supplies one.
		/// </summary>
		public static ParamTableDetails CreateSampleIds (SampleType sampleType)
		{
				var details = CreateSampleIds ();
				if (sampleType != null)
				{
					details.TypeId = sampleType.Id;
					details.Sequence.NameBase = sampleType.Name;
				}

				return details;
		}

		/// <summary>
		/// TypeId keeps the value taken from LayoutAssociatedTypeId; only TypeIds receives the
		/// given array, which may be null.
		/// </summary>
		public static ParamTableDetails CreateSampleIds (int[] sampleTypes)
		{
			var details = CreateSampleIds ();
			details.TypeIds = sampleTypes;
			return details;
		}

		public static ParamTableDetails CreateSampleIds ()
		{
			return new ParamTableDetails (CreateSampleIdsTable (), SampleTypeRule.SampleIds);
		}
		
		/// <summary>
		/// DataType is left unspecified, so Type ends up null. TypeId comes from
		/// LayoutAssociatedTypeId, which is positive and therefore wins in ToSampleTypeId.
		/// </summary>
		private static assaySectionParamTable CreateSampleIdsTable ()
		{
			return 
				new assaySectionParamTable
				{
					id = SampleIdsTableId,
					NameTitle = SampleIdsTitle,
					DataTitle = SampleIdsDataTitle,
					TransNum = 0,
					TransNumSpecified = true,
					Sequence =
						new assaySectionParamTableSequence
						{
							DataBase = 1,
							Factor = 1,
							Increment = 1,
							LayoutAssociatedTypeId = SampleIdsType,
							NameBase = SampleIdsBaseName
						}
				};
		}

		/// <summary>
		/// Keys recognised by Parse; each is matched case-insensitively at the start of a segment.
		/// </summary>
		const string NameTitlePrefix = "NameTitle=";
		const string DataTitlePrefix = "DataTitle=";
		const string NameInlinePrefix = "NameInline=";
		const string DataInlinePrefix = "DataInline=";
		const string DataTypePrefix = "DataType=";
		const string SampleTypesPrefix = "SampleTypes=";
		const string CountMeaningPrefix = "RowCount=";
		const string NameBasePrefix = "NameBase=";
		const string SeriesDisabledPrefix = "SeriesDisabled=";
		const string AutoResolveSequencePrefix = "AutoResolveSequence=";

		/// <summary>
		/// Splits the string on ';' and tests every segment against every prefix, so unknown
		/// segments are ignored and a repeated key keeps its last value. For example,
		/// "NameTitle=Well;DataType=dose;RowCount=Bad" sets NameTitle to "Well" and Type to Dose,
		/// while CountMeaning keeps its default because "Bad" does not parse. A null string throws
		/// at Split.
		/// </summary>
		public static ParamTableDetails Parse (string settings)
		{
			var details = new ParamTableDetails {Id = Guid.NewGuid ().ToString ()};
			var settingFields = settings.Split (';');
			foreach (var setting in settingFields)
			{
				if (setting.StartsWith (NameTitlePrefix, StringComparison.OrdinalIgnoreCase))
				{
					details.NameTitle = setting.Substring (NameTitlePrefix.Length);
				}
				if (setting.StartsWith (DataTitlePrefix, StringComparison.OrdinalIgnoreCase))
				{
					details.DataTitle = setting.Substring (DataTitlePrefix.Length);;
				}				
				if (setting.StartsWith (NameInlinePrefix, StringComparison.OrdinalIgnoreCase))
				{
					details.NameInline = setting.Substring (NameInlinePrefix.Length);
				}
				if (setting.StartsWith (DataInlinePrefix, StringComparison.OrdinalIgnoreCase))
				{
					details.DataInline = setting.Substring (DataInlinePrefix.Length);
				}				
				if (setting.StartsWith (DataTypePrefix, StringComparison.OrdinalIgnoreCase))
				{
					
					// The data type value is parsed ignoring case; an unknown name leaves Type
					// null.
					if (Enum.TryParse (setting.Substring (DataTypePrefix.Length), true, out assaySectionParamTableDataType paramType))
					{
						details.Type = paramType;
					}
				}
				if (setting.StartsWith (CountMeaningPrefix, StringComparison.OrdinalIgnoreCase))
				{					
					// Unlike DataType, the row-count value goes through the case-sensitive
					// Enum.TryParse overload.
					if (Enum.TryParse (setting.Substring (CountMeaningPrefix.Length), out LayoutRowCountMeaning paramType))
					{
						details.CountMeaning = paramType;
					}
				}				
				if (setting.StartsWith (SampleTypesPrefix, StringComparison.OrdinalIgnoreCase))
				{
					var items = CsvFormatter.ReadCsvToInts (setting.Substring (SampleTypesPrefix.Length));
					// TypeId takes the first listed id, or 0 when the list is empty, and TypeIds
					// keeps the whole list.
					details.TypeId = items.FirstOrDefault ();
					details.TypeIds = items;
				}
				if (setting.StartsWith (NameBasePrefix, StringComparison.OrdinalIgnoreCase))
				{
					details.NameBase = setting.Substring (NameBasePrefix.Length);
				}
				if (setting.StartsWith (SeriesDisabledPrefix, StringComparison.OrdinalIgnoreCase))
				{
					var data = setting.Substring (SeriesDisabledPrefix.Length);
					// Any value that bool.TryParse does not read as true, such as "yes", gives
					// false.
					details.SeriesDisabled = bool.TryParse (data, out bool val) && val;
				}
				if (setting.StartsWith (AutoResolveSequencePrefix, StringComparison.OrdinalIgnoreCase))
				{
					var data = setting.Substring (AutoResolveSequencePrefix.Length);
					details.AutoResolveSequence = bool.TryParse (data, out bool val) && val;
				}				
			}

			return details;
		}
	}
}
