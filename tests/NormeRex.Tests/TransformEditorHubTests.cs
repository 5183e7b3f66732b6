namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.MatrixTransform.EditorControl;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.PropertyGrid;
    using NormeRex.PlugIns.Saam;
    using Xunit;
    using static AnswerFakes;

    /// <summary>
    /// The transform editor's data hub opens a protocol whose steps are a plex template and a wavelength fit (the
    /// model's ClassName and its schema hold both), and gives the wavelength fit the best fit search of the settings
    /// folder when the protocol has none, as it does a general curve fit.
    /// </summary>
    public class TransformEditorHubTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "TransformEditorHubTests_" + Guid.NewGuid().ToString("N"));

        public TransformEditorHubTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static MatrixTransformAnalysis Protocol() => new MatrixTransformAnalysis
        {
            Raw = new[] { new RawMatrix { Id = "Raw1", Name = "Raw1", Type = RawMatrixType.Endpoint } },
            Matrices = new[] { MatrixOf("Raw1"), MatrixOf("Plex"), MatrixOf("Fit") },
            Transforms = new MatrixTransformAnalysisTransforms
            {
                Transform = new[]
                {
                    new Transform
                    {
                        ClassName = ClassName.PromeganPlexTemplate,
                        Matrices = new TransformMatrices { Input = new[] { new InputMatrix { Id = "Raw1" } }, Output = new[] { new OutputMatrix { Id = "Plex" } } },
                        Settings = new TransformSettings { Item = new TransformSettingsPromeganPlexTemplate() },
                    },
                    new Transform
                    {
                        ClassName = ClassName.WLFit,
                        Matrices = new TransformMatrices { Input = new[] { new InputMatrix { Id = "Plex" } }, Output = new[] { new OutputMatrix { Id = "Fit" } } },
                        Settings = new TransformSettings { Item = new TransformSettingsWLFit() },
                    },
                }
            },
        };

        private static MatrixSettings MatrixOf(string id) => new MatrixSettings
        {
            Id = id,
            ReportContents = new MatrixReportContents { SampleTableReplicates = MatrixTransformAnalysisMatrixReportContentsSampleTableReplicates.Average },
        };

        private TransformsDataHub Hub(List<string> errors)
        {
            var container = new DependencyContainer();
            container.RegisterInstance(Fake<ICommonSettings>());
            container.RegisterInstance(Fake<ISaamProvider>());
            container.RegisterInstance(Fake<IAssayData>(("get_SettingsFolderPath", _ => folder)));
            var hub = new TransformsDataHub(container);
            hub.ApplyExternalContext(Fake<IExternalContext>());
            hub.ApplySupportedMeasurements(new SupportedMeasurements(Protocol().GetRawMatrices(), 12, 8, usePlexContainers: true));
            hub.ErrorOccurred += (s, e) => errors.Add(e.ErrorMessage);
            return hub;
        }

        [Fact]
        public void AWavelengthFitAfterAPlexTemplateGetsTheSettingsFoldersBestFitSearch()
        {
            ModelSerializer.SerializeToFile(new BestFitSearch { ScoreMethod = "-AIC" }, Path.Combine(folder, "bfs.config.xml"));
            var errors = new List<string>();
            var hub = Hub(errors);

            hub.ApplyConfigXml(ModelSerializer.SerializeToString(Protocol()));
            Assert.Empty(errors);
            Assert.True(hub.IsXmlValid);
            hub.FillMissingSettingsInAllTransforms();

            // Read back from the configuration the hub writes.
            var saved = ModelSerializer.DeserializeString<MatrixTransformAnalysis>(hub.ConfigXml);
            Assert.Equal(new[] { ClassName.PromeganPlexTemplate, ClassName.WLFit }, saved.Transforms.Transform.Select(t => t.ClassName).ToArray());
            var fit = (TransformSettingsWLFit)saved.Transforms.Transform[1].Settings.Item;
            Assert.Equal("-AIC", fit.BestFitSearch.ScoreMethod);
            // A default score method names its own type (set on the hub's model, written with its next change).
            Assert.Equal("-AIC", ((TransformSettingsWLFit)hub.Model.Transforms.Transform[1].Settings.Item).BestFitSearch.ScoreMethodType);
            Assert.IsType<TransformSettingsPromeganPlexTemplate>(saved.Transforms.Transform[0].Settings.Item);
        }
    }
}
