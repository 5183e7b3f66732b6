/*
 * Produces a report element describing each configured transform, once per Z container. Each
 * transform gets a 1-based numbered header, a description text and the names of its input and
 * output matrices. The description context (sample type names and sample names from the layout)
 * and the description builder are created lazily on first use and then reused for every later
 * container. If the configuration has no transforms, an empty element is yielded and the fact is
 * logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.Data;
using NormeRex.Data.Layout;
using NormeRex.Data.Helpers;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using TransformDescriptionHelper = NormeRex.PlugIns.TransformDescriptionHelper;

namespace NormeRex.Analysis.Core.Generators
{
    internal class TransformsConfigurationGenerator : ReportItemGeneratorBase
    {
        private readonly TransformsConfigurationReport _reportItem;
        /// <summary>
        /// Lazy makes the context be built at most once per generator instance, and only when a
        /// transform actually needs describing.
        /// </summary>
        private readonly Lazy<TransformDescriptionHelper.DescriptionContext> _descriptionContext;
        private readonly Lazy<TransformDescriptionHelper.DescriptionBuilder> _transformsDescriptionBuilder;

        private TransformDescriptionHelper.DescriptionContext DescriptionContext => _descriptionContext.Value;

        private TransformDescriptionHelper.DescriptionBuilder DescriptionBuilder => _transformsDescriptionBuilder.Value;

        public TransformsConfigurationGenerator(IGeneratorContext generatorContext, TransformsConfigurationReport reportItem)
            : base(generatorContext, reportItem, false)
        {
            _reportItem = reportItem;
            _descriptionContext = new Lazy<TransformDescriptionHelper.DescriptionContext>(GetDescriptionContext);
            _transformsDescriptionBuilder = new Lazy<TransformDescriptionHelper.DescriptionBuilder>(() =>
                new TransformDescriptionHelper.DescriptionBuilder(AnalysisDependencies.CurveLibrary));
        }

        protected override IEnumerable<ITableData> GeneratePrivate(int zContainerNum)
        {
            ZContainerNum = zContainerNum;
            // Comparing with true treats a missing config, a missing Transforms section, a null
            // array and an empty array all as "no transforms".
            if (GeneratorContext?.GetConfig()?.Transforms?.Transform?.Any() != true)
            {
                LogSummary("Transforms are not in existence, report element will not be generated");

                foreach (var tableData in GenerateEmptyPrivate(zContainerNum))
                    yield return tableData;
            }
            else
            {
                // ToArray runs the iterator immediately, so the per-transform log lines are
                // written now. InputMatrices and OutputMatrices inside each item are still
                // deferred queries.
                var transformConfigurations = GenerateTransformConfigurations().ToArray();
                yield return new TransformConfigurationsData
                {
                    Title = _reportItem.Title,
                    Id = GetReportItemId(zContainerNum),
                    SheetName = _reportItem.SheetName,
                    Configurations = transformConfigurations
                };
            }
        }

        protected override IEnumerable<ITableData> GenerateEmptyPrivate(int zContainerNum)
        {
           yield return TableData.CreateEmpty<TransformConfigurationsData>(GetReportItemId(zContainerNum));
        }

        private IEnumerable<TransformConfigurationData> GenerateTransformConfigurations()
        {
            var configurationLogger = LogSummary("Transform configuration generation started");

            // The transform array is read from the configuration again on each iteration rather
            // than cached.
            for (var i = 0; i < GeneratorContext.GetConfig().Transforms.Transform.Length; i++)
            {
                var transformConfigurationData = GenerateTransformConfiguration(i, configurationLogger);
                yield return transformConfigurationData;
            }
        }

        private TransformConfigurationData GenerateTransformConfiguration(int transformIndex, ICalculationLoggerBase logger)
        {
            var transform = GeneratorContext.GetConfig().Transforms.Transform[transformIndex];

            // The displayed number is the index plus one, so the transform at index 0 is headed
            // "1. " followed by its display name.
            var header = $"{transformIndex + 1}. {TransformsInformation.DictionaryInfo[transform.ClassName].DisplayName}";
            logger.Write($"Transform Configuration generated for transform '{header}'");

            var description = DescriptionBuilder.GetDescription(DescriptionContext, transform);

            return new TransformConfigurationData
            {
                Header = header,
                Summary = description,
                InputMatrices = transform.Matrices.Input.Select(x => GeneratorContext.GetConfig().GetMatrixName(x.Id)),
                OutputMatrices = transform.Matrices.Output.Select(x => GeneratorContext.GetConfig().GetMatrixName(x.Id))
            };
        }

        private TransformDescriptionHelper.DescriptionContext GetDescriptionContext()
        {
            // Only sample types whose id is above Unused are kept. With no layout the dictionary is
            // null and is passed on as null.
            var sampleTypes = GeneratorContext.GetLayout()?.SampleTypes
                .Where(st => st.Id > KnownSampleTypes.Unused)
                .ToDictionary(key => key.Id, value => value.Name);

            // The names depend on the container count, which is taken as one when plex containers
            // are used.
            var sampleNames = ParamTableDetailsExtensions.BuildSampleNames(GeneratorContext.GetLayout(), GetContainerCount());

            return new TransformDescriptionHelper.DescriptionContext(sampleTypes, sampleNames.ToList());
        }

        private int GetContainerCount()
        {
            // With plex containers the rest of this class counts a single container, whatever
            // NumContainers holds.
            if (GeneratorContext.GetUsePlexContainers())
            {
                return 1;
            }

            return GeneratorContext.GetContainers().NumContainers;
        }
    }
}
