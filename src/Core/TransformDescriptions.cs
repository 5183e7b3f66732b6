/*
 * Extension methods that fill brace-delimited placeholders such as "{Fit Method}" or
 * "{SampleTypes}" in a transform's description text with values taken from its settings object and
 * from the description context. Each public Describe method builds selectors, which are small
 * delegates that turn the item or the whole description into text. Some selectors are wrapped by
 * WithFallback so that an empty result becomes a substitute phrase, and they are then handed to
 * the private ReplaceText overloads, which return the same description so calls can chain. Sample
 * type numbers are resolved through the context's SampleTypesInfo map, and the settings'
 * "Specified" flags decide whether a stored value or a default is shown. Where one replacement
 * text itself contains another placeholder, the order of the replacements matters.
 */
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TransformDescriptionHelper = NormeRex.PlugIns.TransformDescriptionHelper;

namespace Core
{
	/// <summary>
	/// Holds no state; every method works only on the description and settings passed to it.
	/// </summary>
	internal static class TransformDescriptions
	{
		/// <summary>
		/// Contravariant in T, so a selector written for a base settings type can be used where a
		/// derived type is expected.
		/// </summary>
		private delegate string ItemSelector<in T>(T item);

		/// <summary>
		/// Gives the selector only the settings item and passes its text to the description under
		/// the placeholder name. It returns the same description, so replacements can be nested or
		/// chained.
		/// </summary>
		private static ItemDescription<T> ReplaceText<T>(this ItemDescription<T> d, ItemSelector<T> selector, string name)
		{
			d.ReplaceText(name, selector(d.Item));
			return d;
		}

		/// <summary>
		/// Gives the selector the whole description, for text that also needs the Context, such as
		/// sample type names. Callers pick this overload by typing the selector as
		/// ItemSelector&lt;ItemDescription&lt;T&gt;&gt;.
		/// </summary>
		private static ItemDescription<T> ReplaceText<T>(this ItemDescription<T> d, ItemSelector<ItemDescription<T>> selector, string name)
		{
			d.ReplaceText(name, selector(d));
			return d;
		}

		/// <summary>
		/// Wraps a selector so that a null or empty result becomes the fallback. For example, an
		/// empty Value with fallback "(not specified factor)" yields that phrase instead of blank
		/// text.
		/// </summary>
		private static ItemSelector<T> WithFallback<T>(ItemSelector<T> selector, string fallback)
		{
			return item =>
			{
				var text = selector(item);
				return string.IsNullOrEmpty(text) ? fallback : text;
			};
		}

		public static ItemDescription<T> DescribeFactor<T>(this ItemDescription<T> d) where T : TransformSettingsFactor
		{
			ItemSelector<T> grp = item => item.Value;
			var dFactor = WithFallback(grp, GetNotSpecifiedText("{factor}"));
			return ReplaceText(d, dFactor, "{factor}");
		}

		public static ItemDescription<T> DescribeExpression<T>(this ItemDescription<T> d) where T : IExpressionTransformSettings
		{
			ItemSelector<T> grp = item => item.Value;
			var dExpr = WithFallback(grp, GetNotSpecifiedText("{expression}"));
			return ReplaceText(d, dExpr, "{expression}");
		}

		public static ItemDescription<T> DescribeXYExpression<T>(this ItemDescription<T> d, string name) where T : IXYExpressionTransformSettings
		{
			// There is no WithFallback here. Express falls back to the name argument itself, so an
			// empty Expression with name "y" puts "y" into "{expression}".
			ItemSelector<T> expression = item => item.Express(name);
			return ReplaceText(d, expression, "{expression}");
		}

		static string Express(this IXYExpressionTransformSettings item, string description)
		{
			return GetWithDefault(item.Expression, !string.IsNullOrEmpty(item.Expression), description);
		}

		public static ItemDescription<T> DescribeDilutionFactors<T>(this ItemDescription<T> d) where T : TransformSettingsDilutionFactors
		{
			// The plural form writes "all samples" when Types resolves to as many names as there
			// are known sample types.
			d.AddSampleTypesPlural(d.Item.Types, "{Factored Types}");
			return d;
		}

		public static ItemDescription<T> DescribeBlankCorrection<T>(this ItemDescription<T> d) where T : IBlankCorrectionTransformSettings
		{
			// The combined "{Blank Type}{Blank Group}" text is replaced first. Once the two single
			// placeholders below are replaced, that combined text no longer exists to match.
			if (string.IsNullOrEmpty(d.Context.GetSampleType(d.Item.BlankType)) || string.IsNullOrEmpty(d.Item.BlankGroup))
				d.ReplaceText("{Blank Type}{Blank Group}", "(not specified Blank Type or Group)");
			ItemSelector<T> dBlank = item => d.Context.GetSampleType(item.BlankType);
			ReplaceText(d, dBlank, "{Blank Type}");
			ItemSelector<T> dGroup = item => item.BlankGroup;
			ReplaceText(d, dGroup, "{Blank Group}");
			return d;
		}

		public static ItemDescription<T> DescribeStandardCurveFit<T>(this ItemDescription<T> d) where T : StandardCurveFitSettings
		{
			ItemSelector<ItemDescription<T>> standardType = GetStandardTypePlural<T>;
			// The fit method is filled first, then "{Standard Type}". For example, a standard type
			// whose name is "Standard" shows as "Standards", and an unknown type shows "(not
			// specified Standard Type)".
			ReplaceText(d.AddFitMethod(), WithFallback(standardType, GetNotSpecifiedText("{Standard Type}")), "{Standard Type}");

			var concentrations = d.Item.GetConcentrations();
			if (string.IsNullOrEmpty(concentrations))
				d.ReplaceText("({Concentrations}) ", string.Empty);
			else
				d.ReplaceText("{Concentrations}", concentrations);

			return d;
		}

		static string GetStandardTypePlural<T>(ItemDescription<T> d) where T : StandardCurveFitSettings
		{
			var type = d.Context.GetSampleType(d.Item.StandardType);
			if (!string.IsNullOrEmpty(type))
				return type + "s";
			return string.Empty;
		}

		/// <summary>
		/// For non-multiplex settings, a null Concentrations gives true through "?? true", so the
		/// negation selects the empty string. A value starting with "{" also gives empty. Any other
		/// value is reformatted as a CSV of doubles from invariant culture to the current culture.
		/// </summary>
		static string GetConcentrations(this StandardCurveFitSettings item)
		{
			var multiplex = item.Item as MultiplexSettings;
			if (multiplex == null)
				return !(item.Concentrations?.StartsWith("{") ?? true)
					? CsvFormatter.ConvertDoublesCsvCulture(item.Concentrations, CultureInfo.InvariantCulture, CultureInfo.CurrentCulture)
					: string.Empty;
			return multiplex.ToDescriptionString();
		}

		static string ToDescriptionString(this MultiplexSettings multiplex)
		{
			if (!multiplex.FactorSpecified)
				return "concentrations specified by analyte";
			// An unspecified operation counts as multiplication and shows "x". Only a specified
			// operation other than Multiply shows "÷". For example, factor 10 with division
			// reads "with factor ÷ 10".
			var operationString = multiplex.OperationSpecified && multiplex.Operation != PlexesOperation.Multiply ? "÷" : "x";
			return string.Format("concentrations specified by analyte with factor {0} {1}", operationString, multiplex.Factor);
		}

		/// <summary>
		/// GetFitMethodMethod yields text only for a Custom fit method with a Method set. Every
		/// other case falls back to the helper's description of FitMethod and Method. That fallback
		/// is computed once from the current item when this runs.
		/// </summary>
		static ItemDescription<T> AddFitMethod<T>(this ItemDescription<T> item) where T : CurveFitSettingsBase
		{
			ItemSelector<T> method = GetFitMethodMethod<T>;
			var fitMethodItem = WithFallback(method, TransformInformationHelper.GetFitMethodDescription(item.Item.FitMethod, item.Item.Method));
			return ReplaceText(item, fitMethodItem, "{Fit Method}");
		}

		/// <summary>
		/// Returns null when a Custom fit has no Method. WithFallback treats that null like an
		/// empty string.
		/// </summary>
		static string GetFitMethodMethod<T>(T m) where T : CurveFitSettingsBase
		{
			if (m.FitMethod != FitMethod.Custom)
				return string.Empty;
			return m.Method?.DisplayName;
		}

		public static ItemDescription<T> DescribeStandardCurveFromLibrary<T>(this ItemDescription<T> d, ICurveLibrary curveLibrary) where T : TransformSettingsStandardCurveFitFromLibrary
		{
			ItemSelector<T> grp = item => GetCurveName(item, curveLibrary);
			// The fallback "a" takes the place of the file name when the library returns no name.
			var dMethod = WithFallback(grp, "a");
			var item2 = dMethod;
			return ReplaceText(d, item2, "{File name}");
		}

		static string GetCurveName(this TransformSettingsStandardCurveFitFromLibrary item, ICurveLibrary curves)
		{
			// Strips the ".curve.xml" suffix from the library's name, so "Assay.curve.xml" shows
			// as "Assay". A null name stays null.
			return curves.GetCurveName(item.CurveFilePath)?.Replace(".curve.xml", string.Empty);
		}

		public static ItemDescription<T> DescribeGeneralCurveFit<T>(this ItemDescription<T> d) where T : GeneralCurveFitSettings
		{
			// AddFitMethod and ReplaceText return the same description object, so item and d are
			// one instance and returning d returns the filled text.
			var item = d.AddFitMethod();
			ItemSelector<ItemDescription<T>> grpPredict = inst => GetPredictInput(inst).ToString();
			ItemSelector<ItemDescription<T>> grpPredictInversed = inst => GetPredictInputInverse(inst).ToString();
			ReplaceText(ReplaceText(item, grpPredict, "{predict input}"), grpPredictInversed, "{predict input inverse}");
			return d;
		}

		/// <summary>
		/// When PredictInputSpecified is false, Response is used and the stored PredictInput is
		/// ignored.
		/// </summary>
		static GeneralCurveFitSettingsPredictInput GetPredictInput<T>(ItemDescription<T> d) where T : GeneralCurveFitSettings
		{
			if (!d.Item.PredictInputSpecified)
				return GeneralCurveFitSettingsPredictInput.Response;
			return d.Item.PredictInput;
		}

		/// <summary>
		/// Yields the opposite of the predict input. For example, Concentration gives "Response",
		/// and Response, including the unspecified default, gives "Concentration". Any other enum
		/// value also maps to Response.
		/// </summary>
		static GeneralCurveFitSettingsPredictInput GetPredictInputInverse<T>(ItemDescription<T> d) where T : GeneralCurveFitSettings
		{
			return GetPredictInput(d) != GeneralCurveFitSettingsPredictInput.Response
				? GeneralCurveFitSettingsPredictInput.Response
				: GeneralCurveFitSettingsPredictInput.Concentration;
		}

		public static ItemDescription<T> WrapReductionPeak<T>(this ItemDescription<T> d) where T : IReductionPeakTransformSettings
		{
			ItemSelector<ItemDescription<T>> peak = GetPeakDescription<T>;
			return ReplaceText(d, peak, "{Peak}");
		}

		public static ItemDescription<T> DescribeXYReductionPeakFit<T>(this ItemDescription<T> d) where T : TransformSettingsXYReductionPeakFit
		{
			// This uses the overload that takes an explicit fit method, with no custom Method, so
			// a Custom fit shows only the helper's generic description.
			return d.WrapReductionPeak().AddFitMethod(d.Item.FitMethod);
		}

		static string GetPeakDescription<T>(ItemDescription<T> d) where T : IReductionPeakTransformSettings
		{
			// An unspecified peak counts as ReductionPeaks.Max.
			return TransformInformationHelper.GetPeakDescription(d.Item.Peak.GetWithDefault(d.Item.PeakSpecified, ReductionPeaks.Max));
		}

		public static ItemDescription<T> DescribeAreaUnderCurve<T>(this ItemDescription<T> d) where T : MatrixTransformAnalysisTransformsTransformSettingsXYReductionAreaUnderCurve
		{
			ItemSelector<ItemDescription<T>> method = GetMethodString<T>;
			return ReplaceText(d, method, "{Method}");
		}

		static string GetMethodString<T>(ItemDescription<T> d) where T : MatrixTransformAnalysisTransformsTransformSettingsXYReductionAreaUnderCurve
		{
			// An unspecified method counts as Trapezia. An enum value outside the two handled
			// cases reads "undefined".
			switch (d.Item.MethodSpecified ? d.Item.Method : AreaUnderCurveMethod.Trapezia)
			{
				case AreaUnderCurveMethod.Trapezia:
					return "trapezia";
				case AreaUnderCurveMethod.Sum:
					return "summation";
				default:
					return "undefined";
			}
		}

		public static ItemDescription<T> DescribeMaximumSlope<T>(this ItemDescription<T> d)
			where T : MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlope
		{
			ItemSelector<T> pointCount = GetRegressionPointCount<T>;
			return ReplaceText(d, pointCount, "{Num Regression Points}");
		}

		static string GetRegressionPointCount<T>(T item)
			where T : MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlope
		{
			// When the count is not specified, 2 is shown whatever NumRegressionPoints holds. For
			// example, a stored 5 that is unspecified reads "2".
			var count = item.NumRegressionPoints.GetWithDefault(item.NumRegressionPointsSpecified, 2);
			return count.ToString();
		}

		public static ItemDescription<T> DescribeCursor<T>(this ItemDescription<T> d) where T : IXYReductionAtBasedTransformSettings
		{
			ItemSelector<T> grp = item => item.Cursor;
			var dCursor = WithFallback(grp, GetNotSpecifiedText("{Cursor}"));
			return ReplaceText(d, dCursor, "{Cursor}");
		}

		public static ItemDescription<T> DescribePercentage<T>(this ItemDescription<T> d) where T : TransformSettingsPercentage
		{
			ItemSelector<T> grp = item => item.P0;
			var dP0 = WithFallback(grp, GetNotSpecifiedText("{P0}"));
			ItemSelector<T> grp100 = item => item.P100;
			var dP100 = WithFallback(grp100, GetNotSpecifiedText("{P100}"));
			// P0 and P100 are filled independently, each with its own "(not specified ...)"
			// fallback.
			return ReplaceText(ReplaceText(d, dP0, "{P0}"), dP100, "{P100}");
		}

		public static ItemDescription<T> DescribeReplicateOutlierRemoval<T>(this ItemDescription<T> d) where T : IReplicateOutlierRemovalTransformSettings
		{
			ItemSelector<T> grp = item => item.PCVThreshold;
			var dPCV = WithFallback(grp, GetNotSpecifiedText("{PCV Threshold}"));
			ItemSelector<T> outliers = GetOutliersToRemove<T>;
			var dOutlier = WithFallback(outliers, GetNotSpecifiedText("{Outliers to remove}"));
			return ReplaceText(ReplaceText(d, dPCV, "{PCV Threshold}"), dOutlier, "{Outliers to remove}");
		}

		static string GetOutliersToRemove<T>(T item) where T : IReplicateOutlierRemovalTransformSettings
		{
			// An unspecified value gives empty text, so the fallback "(not specified Outliers to
			// remove)" appears.
			return item.OutliersToRemoveSpecified
				? item.OutliersToRemove.ToString()
				: string.Empty;
		}

		public static ItemDescription<T> DescribeXYFit<T>(this ItemDescription<T> d) where T : TransformSettingsXYFit
		{
			return d.AddFitMethod(d.Item.FitMethod);
		}

		public static ItemDescription<T> DescribeXYReductionFitParameter<T>(this ItemDescription<T> d) where T : MatrixTransformAnalysisTransformsTransformSettingsXYReductionFitParameter
		{
			ItemSelector<T> grp = item => item.Parameter;
			var dParameter = WithFallback(grp, GetNotSpecifiedText("{Parameter}"));
			return ReplaceText(d.AddFitMethod(d.Item.FitMethod), dParameter, "{Parameter}");
		}

		public static ItemDescription<T> DescribeDoseResponseCurves<T>(this ItemDescription<T> d) where T : DoseResponseCurvesSettings
		{
			ItemSelector<T> grp = item => item.ResponseForDoseCalculation;
			var dResponse = WithFallback(grp, GetNotSpecifiedText("{Titer to Calculate}"));
			// Fills a custom placeholder name from the single Type value rather than the
			// description's SampleTypes.
			d.AddSampleTypes(d.Item.Type, "{DoseResponseCurvesTypes}");
			ItemSelector<T> output = GetOutputFactorDescription<T>;
			// The {Output} text for ComputedDoses contains the "{Titer to Calculate}" placeholder. So
			// {Output} must be replaced before {Titer to Calculate}, or that inner placeholder
			// stays in the text.
			return ReplaceText(ReplaceText(d.AddFitMethod(d.Item.FitMethod, d.Item.Method), output, "{Output}"), dResponse, "{Titer to Calculate}");
		}

		/// <summary>
		/// The ComputedDoses text is filled in later by DescribeDoseResponseCurves.
		/// </summary>
		static string GetOutputFactorDescription<T>(T item) where T : DoseResponseCurvesSettings
		{
			// Every MatrixOutput except ComputedDoses gives the doses note.
			if (item.MatrixOutput != DoseResponseCurvesMatrixOutput.ComputedDoses)
				return "(the matrix output contains the specified doses)";
			return "and calculates the dose that has a response of {Titer to Calculate} from the curve";
		}

		public static ItemDescription<T> DescribeExpressionBySampleType<T>(this ItemDescription<T> d) where T : TransformSettingsExpressionBySampleType
		{
			ItemSelector<ItemDescription<T>> expressions = GetExpressions<T>;
			// The fallback "\"x\" for all samples" covers a missing or empty Expression list.
			var dExpressions = WithFallback(expressions, "\"x\" for all samples");
			return ReplaceText(d, dExpressions, "{Expression by Sample Type}");
		}

		static string GetExpressions<T>(ItemDescription<T> d) where T : TransformSettingsExpressionBySampleType
		{
			if (d.Item.Expression?.Any() != true)
				return string.Empty;
			var defaultExpression = d.ExpressionByType();
			var expressions = d.ExpressionsByType();
			// Entries are grouped by type number and only the first entry per type is kept. The
			// result is keyed by sample type name, then handed with the default expression and the
			// sample names to the grouping helper, which builds the sentence.
			return CollectionGroupingHelper.GroupValuesAndBuildDescription(expressions.GroupBy(x => x.Type).Select(x => x.First()).ToDictionary(x => d.Context.SampleTypesInfo[x.Type], x => x.Value), defaultExpression, d.Context.SampleNames.ToList(), "sample types");
		}

		static string ExpressionByType<T>(this ItemDescription<T> d) where T : TransformSettingsExpressionBySampleType
		{
			// A type of 0 marks the default expression. When several exist the last one wins, and
			// with none the identity "x" is used.
			var x = d.Item.Expression.LastOrDefault(y => y.Type == 0);
			return x?.Value ?? "x";
		}

		static IEnumerable<TransformSettingsExpressionBySampleTypeExpression> ExpressionsByType<T>(this ItemDescription<T> d) where T : TransformSettingsExpressionBySampleType
		{
			// Drops default entries and types unknown to the context, so the SampleTypesInfo
			// lookup in GetExpressions finds every key.
			return d.Item.Expression.Where(x => x.Type != 0 && d.Context.SampleTypesInfo.ContainsKey(x.Type));
		}

		public static ItemDescription<T> DescribeExpressionBySampleGroup<T>(this ItemDescription<T> d) where T : MatrixTransformAnalysisTransformsTransformSettingsExpressionBySampleGroup
		{
			ItemSelector<ItemDescription<T>> groupExpressions = GetGroupExpressions<T>;
			var dExpressions = WithFallback(groupExpressions, "\"x\" for all samples");
			return ReplaceText(d, dExpressions, "{Expression by Sample Group}");
		}

		public static ItemDescription<T> DescribeClusterAnalysis<T>(this ItemDescription<T> d) where T : TransformSettingsClusterAnalysis
		{
			ItemSelector<ItemDescription<T>> grpClusterCount = item => item.Item.ClusterCount;
			var dClusterCount = WithFallback(grpClusterCount, "N/A");
			return ReplaceText(d, dClusterCount, "{ClusterCount}");
		}

		static string GetGroupExpressions<T>(ItemDescription<T> d) where T : MatrixTransformAnalysisTransformsTransformSettingsExpressionBySampleGroup
		{
			if (d.Item.Expression?.Any() != true)
				return string.Empty;
			// Entries whose value is exactly "x" are skipped. Each remaining SampleGroup CSV is
			// split into group names, and each name is paired with its expression. When a name
			// appears under several expressions, the first pair is kept. For example, {"A,B",
			// "2*x"} followed by {"B", "x+1"} maps both A and B to "2*x".
			var dict = d.Item.Expression
				.Where(x => x.Value != "x")
				.GroupBy(x => x.Value)
				.SelectMany(x => x.SelectMany(y => CsvFormatter.ReadCsvToStrings(y.SampleGroup, CultureInfo.InvariantCulture)).Select(names => (names, x.Key)))
				.GroupBy(x => x.Item1)
				.Select(x => x.First())
				.ToDictionary(x => x.Item1, x => x.Item2);
			return CollectionGroupingHelper.GroupValuesAndBuildDescription(dict, "x", d.Context.SampleNames.ToList(), "sample groups");
		}

		public static DescriptionBase AddSampleTypes(this DescriptionBase d)
		{
			return AddSampleTypes(d, d.SampleTypes, "{SampleTypes}");
		}

		/// <summary>
		/// Filtered text is empty when every known type is listed or when none resolve. Then the
		/// placeholder is replaced together with its trailing space. For example, with three known
		/// types, "1,2" gives two joined names, while "1,2,3" removes "{SampleTypes} " entirely.
		/// </summary>
		static DescriptionBase AddSampleTypes(this DescriptionBase d, string sampleTypes, string name = "{SampleTypes}")
		{
			var types = GetTypes(d.Context, sampleTypes);
			var filtered = GetFilteredTypeString(d.Context, types, string.Empty);
			var name2 = name;
			if (string.IsNullOrEmpty(filtered))
				name2 = name + " ";
			d.ReplaceText(name2, filtered);
			return d;
		}

		public static DescriptionBase AddSampleTypesPlural(this DescriptionBase d)
		{
			return AddSampleTypesPlural(d, d.SampleTypes, "{SampleTypesPlural}");
		}

		static DescriptionBase AddSampleTypesPlural(this DescriptionBase d, string sampleTypes, string name = "{SampleTypesPlural}")
		{
			var types = GetTypes(d.Context, sampleTypes);
			// An "s" is appended to each name before joining, and "all samples" replaces the list
			// when it covers every known type.
			types = types.Select(x => x + "s").ToArray();
			var filtered = GetFilteredTypeString(d.Context, types, "all samples");
			d.ReplaceText(name, filtered);
			return d;
		}

		/// <summary>
		/// Unlike the parameterless AddFitMethod, this overload ignores the item and describes the
		/// fitMethod and method passed in. Calls that pass a FitMethod argument bind here.
		/// </summary>
		static ItemDescription<T> AddFitMethod<T>(this ItemDescription<T> item, FitMethod fitMethod, Method method = null)
		{
			ItemSelector<T> grp = i => TransformInformationHelper.GetFitMethodDescription(fitMethod, method);
			return ReplaceText(item, grp, "{Fit Method}");
		}

		/// <summary>
		/// A null sampleTypes means every known type name. Otherwise the CSV is read with invariant
		/// culture. Entries that are not integers or not known are dropped, order is kept, and
		/// duplicates are kept.
		/// </summary>
		static IReadOnlyList<string> GetTypes(TransformDescriptionHelper.DescriptionContext context, string sampleTypes)
		{
			if (sampleTypes == null)
				return context.SampleTypesInfo.Select(x => x.Value).ToList();
			var types = new List<string>();
			var splitTypes = CsvFormatter.ReadCsvToStrings(sampleTypes, CultureInfo.InvariantCulture);
			for (var idx = 0; idx < splitTypes.Length; ++idx)
			{
				if (int.TryParse(splitTypes[idx], out var type))
				{
					if (context.SampleTypesInfo.ContainsKey(type))
						types.Add(context.SampleTypesInfo[type]);
				}
			}
			return types;
		}

		static string GetFilteredTypeString(TransformDescriptionHelper.DescriptionContext context, IReadOnlyList<string> types, string allString)
		{
			// The comparison is by count only, so any list as long as SampleTypesInfo yields
			// allString.
			if (types.Count != context.SampleTypesInfo.Count)
				return string.Join(", ", types);
			return allString;
		}

		static string GetNotSpecifiedText(string name)
		{
			// Trims the braces from the placeholder name. For example, "{PCV Threshold}" becomes
			// "(not specified PCV Threshold)".
			return "(not specified " + name.Trim('{', '}') + ")";
		}

		static string GetSampleType(this TransformDescriptionHelper.DescriptionContext item, int sampleType)
		{
			// Returns null for an unknown type number, which the callers above treat like empty
			// text.
			if (!item.SampleTypesInfo.ContainsKey(sampleType))
				return null;
			return item.SampleTypesInfo[sampleType];
		}

		/// <summary>
		/// When isSpecified is false the default is returned, whatever value item holds.
		/// </summary>
		static T GetWithDefault<T>(this T item, bool isSpecified, T defaultValue)
		{
			if (!isSpecified)
				return defaultValue;
			return item;
		}
	}
}
