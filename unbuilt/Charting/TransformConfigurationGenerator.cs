/*
 * Builds a report item that describes each configured transform, giving its numbered header, a
 * summary text and the names of its input and output matrices. GeneratePrivate first checks the
 * configuration; with no transforms it logs this and yields only the empty item. Otherwise it
 * yields one item holding a configuration entry per transform, in configuration order. The summary
 * builder and its context are created lazily on first use, so layout and sample names are only
 * read once a transform is actually described.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.TransformDescriptionHelper;

namespace Charting
{
	class TransformConfigurationGenerator : ReportItemGeneratorBase
	{
		private readonly TransformsConfigurationReport m_report;
		private readonly Lazy<DescriptionContext> m_lazyDescriptionContext;
		private readonly Lazy<DescriptionBuilder> m_lazyDescriptionBuilder;

		public TransformConfigurationGenerator(IGeneratorContext context, TransformsConfigurationReport report) : base(context, report, false)
		{
			this.m_report = report;
			m_lazyDescriptionContext = new Lazy<DescriptionContext>(() =>
			{
				var layout = GeneratorContext.GetLayout();
				// Only sample types with Id greater than 1 enter the id-to-name map; a null layout
				// gives a null map here.
				var sampleTypeDictionary = layout?.SampleTypes.Where(st => st.Id > 1).ToDictionary(
					t => t.Id,
					t => t.Name);
				// The number of sample names requested comes from GetBuildSampleNumParameter.
				var availableData = GeneratorContext.GetLayout().BuildSampleNames(GetBuildSampleNumParameter()).ToList();
				var descriptionContext = new DescriptionContext(sampleTypeDictionary, availableData);
				return descriptionContext;
			});

			m_lazyDescriptionBuilder = new Lazy<DescriptionBuilder>(() => new DescriptionBuilder(AnalysisDependencies.CurveLibrary));
		}

		private DescriptionContext m_descriptionContext => m_lazyDescriptionContext.Value;
		private DescriptionBuilder m_descriptionBuilder => m_lazyDescriptionBuilder.Value;

		protected override IEnumerable<ITableData> GeneratePrivate(int zContainerNum)
		{
			ZContainerNum = zContainerNum;

			// Comparing with true also treats a null config, Transforms or Transform list as
			// having no transforms.
			if (GeneratorContext?.GetConfig()?.Transforms?.Transform?.Any() != true)
			{
				LogSummary("Transforms are not in existence, report element will not be generated");
				foreach (var i in GenerateEmptyPrivate(zContainerNum))
				{
					yield return i;
				}

				yield break;
			}

			// ToArray runs every description and log write here, before the item is yielded.
			var configurations = CreateTransformConfigurations().ToArray();

			yield return new TransformConfigurationsData()
			{
				Title = m_report.Title,
				Id = GetReportItemId(zContainerNum),
				SheetName = m_report.SheetName,
				Configurations = configurations
			};
		}

		protected override IEnumerable<ITableData> GenerateEmptyPrivate(int zContainerNum)
		{
			yield return TableData.CreateEmpty<TransformConfigurationsData>(GetReportItemId(zContainerNum));
		}

		private IEnumerable<TransformConfigurationData> CreateTransformConfigurations()
		{
			var logger = LogSummary("Transform configuration generation started");

			// The count is re-read from the configuration on every iteration.
			for (int z = 0; z < GeneratorContext.GetConfig().Transforms.Transform.Count(); z++)
			{
				yield return CreateTransformConfiguration(z, logger);
			}
		}

		private TransformConfigurationData CreateTransformConfiguration(int zIndex, ICalculationLoggerBase logger)
		{
			var transform = GeneratorContext.GetConfig().Transforms.Transform[zIndex];
			// Index 0 whose class name has the display name "Scale" gives the header "1. Scale".
			var header = $"{zIndex + 1}. {(TransformsInformation.DictionaryInfo[transform.ClassName].DisplayName)}";
			logger = logger.Write($"Transform Configuration generated for transform '{header}'");
			var summary = m_descriptionBuilder.GetDescription(m_descriptionContext, transform);

			return new TransformConfigurationData
			{
				Header = header,
				Summary = summary,
				InputMatrices = transform.Matrices.Input.Select(m => GeneratorContext.GetConfig().GetMatrixName(m.Id)),
				OutputMatrices = transform.Matrices.Output.Select(m => GeneratorContext.GetConfig().GetMatrixName(m.Id))
			};
		}

		/// <summary>
		/// Without plex containers the container count is used, for example 4 containers gives 4;
		/// with plex containers it is 1.
		/// </summary>
		private int GetBuildSampleNumParameter()
		{
			if (!GeneratorContext.GetUsePlexContainers())
			{
				return GeneratorContext.GetContainers().NumContainers;
			}

			return 1;
		}
	}
}
