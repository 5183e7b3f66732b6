namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Licensing;
    using Xunit;
    using static NormeRex.Tests.AnswerFakes;

    /// <summary>
    /// Jobs of the Analysis program (028) on its container and the data hub made as the command-line test makes them
    /// (AnalysisQualityPrintTweaksTests' protocol and calculation): the one QC gateway behind both its interfaces, and a
    /// curve saved to the library with what the library fit reads. The print and the export on calculation go through
    /// the security client, and the start tab through the window's view model, which name WPF types and are not run here.
    /// </summary>
    public class AnalysisProgramJobsTests : IDisposable
    {
        private readonly AnalysisQualityPrintTweaksTests protocols = new AnalysisQualityPrintTweaksTests();

        public void Dispose()
        {
            protocols.Dispose();
        }

        [Fact]
        public void AQcSettingSavedThroughTheGatewayIsHeardByTheReadOnlyGatewaysListeners()
        {
            using (var container = protocols.OpenProtocol(new string[0], Fake<ILicenseFeatures>(), out var package, out _))
            {
                var heard = new List<QualityControl>();
                // As the ribbon's QC buttons and the QC reporter listen to the protocol's QC settings.
                container.Resolve<IReadOnlyQCGateway>().Subscribe(Fake<NormeRex.PlugIns.IObserver<QualityControl>>(("OnChanged", a => { heard.Add((QualityControl)a[0]); return null; })));

                protocols.StoreQcSettings(container);

                Assert.Equal("First well", Assert.Single(heard).Observations.Single().Name);
                package.Dispose();
            }
        }

        [Fact]
        public void ACurveSavedToTheLibraryHoldsTheFitMethodWeightingAndPointsOfTheContainersChart()
        {
            // The protocol's first transform: a standard curve fit on its "Unknown" sample type.
            var mta = new MatrixTransformAnalysis
            {
                Transforms = new MatrixTransformAnalysisTransforms
                {
                    Transform = new[]
                    {
                        new Transform
                        {
                            ClassName = ClassName.StandardCurveFit,
                            Settings = new TransformSettings { Units = "ng/ml", Item = new StandardCurveFitSettings { FitMethod = FitMethod.LinearRegression, WeightMethod = CurveFitWeightMethod.OneOverReadingSquared, WeightMethodSpecified = true, StandardType = 5 } },
                        },
                    },
                },
            };
            var plugIn = new System.Xml.XmlDocument();
            plugIn.LoadXml(ModelSerializer.SerializeToString(mta));
            using (var container = protocols.OpenProtocol(new string[0], Fake<ILicenseFeatures>(), out var package, out var hub, plugIn: new assayPlugIn { Type = assayPlugInType.MatrixTransformAnalysis, Any = plugIn.DocumentElement }))
            {
                container.RegisterInstance(Fake<NormeRex.PlugIns.Configuration.IAssayData>(("get_ResultsFolderPath", _ => protocols.folder), ("get_CurvesFolderPath", _ => Path.Combine(protocols.folder, "Curves"))));
                AnalysisQualityPrintTweaksTests.Calculate(container, hub);
                // The calculated charts of the transform, one a container, beside the report.
                var report = package.Results.Latest.ReportFilePath;
                foreach (var plate in new[] { 1, 2 })
                {
                    var chart = new AnalysisControl
                    {
                        Chart = new ChartType
                        {
                            Data = new ChartTypeData
                            {
                                Series = new[]
                                {
                                    new ChartTypeDataSeries { Name = "Unknown", Point = new[] { new ChartTypeDataSeriesPoint { X = 1, Y = plate * 0.1 }, new ChartTypeDataSeriesPoint { X = 10, Y = plate * 0.5 } } },
                                    new ChartTypeDataSeries { Name = "Average", Point = new[] { new ChartTypeDataSeriesPoint { X = 1, Y = plate * 0.1, Error = 0.01 } } },
                                },
                            },
                        },
                    };
                    Assert.True(ModelSerializer.SerializeToFile(chart, report.Replace(".report.xml", $".chart_1_{plate}.analysiscontrol.xml")));
                }

                // As the second container's chart's Save To Library opens its step.
                var step = new NormeRex.Desktop.Analysis.ViewModels.SaveToLibraryStepViewModel(container, 1, 2);
                try
                {
                    step.Name = "Lot 7";
                }
                catch (FileNotFoundException missing) when (missing.Message.Contains("PresentationCore"))
                {
                }

                step.FinishCommand.Execute(null);

                var curve = ModelSerializer.DeserializeFile<Curve>(Path.Combine(protocols.folder, "Curves", "Lot 7.curve.xml"));
                Assert.Equal("LinearRegression", curve.TransformSettings.FactoryFitMethod);
                Assert.Equal("1/y2", curve.TransformSettings.FactoryWeightMethod);
                Assert.Equal(new[] { (1.0, 0.2), (10.0, 1.0) }, curve.CalibrationData.Points.Select(p => (p.X, p.Y)));
                Assert.Equal(0.01, Assert.Single(curve.CalibrationData.AveragePoints).Error);
                package.Dispose();
            }
        }
    }
}
