/*
 * Provides the shared flow for transform content generators. It has an inclusion check that logs
 * exclusion, a generation wrapper that opens a log scope and records each produced element, and a
 * lookup of named settings on the content item. Derived classes supply DoGenerate and read the
 * chart title and size through the helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.TransformReportItemGeneration;

namespace NormeRex.Analysis.Core.Generators.TransformContentGenerators
{
	/// <summary>
	/// Base for transform content (TC) generators.
	/// </summary>
	internal abstract class TransformContentGeneratorBase : ITransformContentGenerator
	{
		const string TransformChartTitleSettingName = "ChartTitle";
		const string TransformPageSettingSizeSettingName = "PageSettingSize";

		private ICalculationLoggerBase Logger { get; }
		protected IGeneratorContext Context { get; }
		protected int ZContainerNum { get; }
		public TransformContentReportContent ReportTransformContent { get; }
		/// <summary>
		/// Assigned only when Generate is enumerated, so it is null before that. Code running
		/// inside DoGenerate can use it.
		/// </summary>
		protected ICalculationLoggerBase Log { get; private set; }

		protected TransformContentGeneratorBase(IGeneratorContext generatorContext, ICalculationLoggerBase logger, TransformContentReportContent contentItem, int zContainerNum)
		{
			Context = generatorContext ?? throw new ArgumentNullException(nameof(generatorContext));
			Logger = logger ?? throw new ArgumentNullException(nameof(logger));
			ReportTransformContent = contentItem ?? throw new ArgumentNullException(nameof(contentItem));
			ZContainerNum = zContainerNum;
		}

		public bool ValidateInclusion()
		{
			if (ReportTransformContent.Include)
			{
				return true;
			}
			else
			{
				Logger.Write("Report element is excluded from the report");
				return false;
			}
		}

		/// <summary>
		/// As an iterator, this creates the log scope on first enumeration, not at the call. It
		/// logs each element after DoGenerate yields it and before the caller receives it.
		/// </summary>
		public IEnumerable<Data.Report.ITableData> Generate(string transformContentId)
		{
			Log = Logger.Write($"Transform content '{ReportTransformContent.ItemId}' generation");

			foreach (var item in DoGenerate(transformContentId))
			{
				Log.Write($"Report element '{item.Id}' generated");
				yield return item;
			}
		}
		protected abstract IEnumerable<Data.Report.ITableData> DoGenerate(string transformContentId);

		protected bool TryGetChartTitle(out string title)
		{
			return TryGetSetting(TransformChartTitleSettingName, out title);
		}

		/// <summary>
		/// Gives default and false when the setting is missing or does not parse as
		/// ReportChartSize. Letter case is ignored.
		/// </summary>
		protected bool TryGetChartSize(out ReportChartSize size)
		{
			size = default;
			return TryGetSetting(TransformPageSettingSizeSettingName, out var value) && Enum.TryParse(value, true, out size);
		}

		/// <summary>
		/// Returns false when the item is excluded, has no settings, or has no setting with this
		/// property. With duplicates the first match wins, and an empty value still counts as
		/// found.
		/// </summary>
		bool TryGetSetting(string name, out string value)
		{
			value = null;

			var si = this.ReportTransformContent;
			if (si == null || !si.Include || si.Setting == null)
				return false;

			var setting = si.Setting.FirstOrDefault(s => s.Property == name);
			value = setting?.Value;

			return !(value == null);
		}
	}
}
