namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Data.Xml.ScriptEditorConfiguration;
    using NormeRex.MatrixTransform.EditorControl;
    using NormeRex.MatrixTransform.EditorControl.Helpers;
    using NormeRex.PlugIns.Saam;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.PropertyGrid;
    using Xunit;

    /// <summary>
    /// The logic beneath the MatrixTransform editor control: the array edits it makes on the protocol's
    /// MatrixTransform model, the XML fragments its property editors hold, and the percentage transform's reference
    /// labels. Its screens are WPF (which Mono cannot load); the array edits are internal, so the tests reach them by name.
    /// </summary>
    public class TransformEditorTests
    {
        private static object Sequence(string name, Type item, params object[] args)
        {
            var type = typeof(TransformsSettingsHelper).Assembly.GetType(
                "NormeRex.MatrixTransform.EditorControl.AnalysisExtensions.MatrixTransformAnalysisSequenceExtensions", true);
            var method = type.GetMethod(name, BindingFlags.Static | BindingFlags.Public).MakeGenericMethod(item);
            return method.Invoke(null, args);
        }

        [Fact]
        public void TransformsAreAddedMovedAndRemovedInTheProtocolsArrays()
        {
            var first = new Transform { ClassName = ClassName.MatrixExpression };
            var second = new Transform { ClassName = ClassName.Factor };
            var third = new Transform { ClassName = ClassName.Percentage };

            // Adding to a protocol without transforms starts the array.
            var transforms = (Transform[])Sequence("Add", typeof(Transform), null, first);
            transforms = (Transform[])Sequence("Add", typeof(Transform), transforms, second);
            transforms = (Transform[])Sequence("Add", typeof(Transform), transforms, third);
            Assert.Equal(new[] { first, second, third }, transforms);

            // A negative target moves the transform to the end.
            Assert.Equal(2, Sequence("Move", typeof(Transform), transforms, 0, -1));
            Assert.Equal(new[] { second, third, first }, transforms);

            transforms = (Transform[])Sequence("RemoveAt", typeof(Transform), transforms, 1);
            Assert.Equal(new[] { second, first }, transforms);
            transforms = (Transform[])Sequence("RemoveAt", typeof(Transform), transforms, 5);
            Assert.Equal(2, transforms.Length);

            // Removing the last one leaves no array at all (the element is left out of the XML).
            transforms = (Transform[])Sequence("RemoveAt", typeof(Transform), transforms, 0);
            Assert.Null(Sequence("RemoveAt", typeof(Transform), transforms, 0));
        }

        [Fact]
        public void InsertingBeyondTheEndIsRefused()
        {
            var error = Assert.Throws<TargetInvocationException>(
                () => Sequence("InsertAt", typeof(Transform), null, new Transform(), 1));
            Assert.IsType<ArgumentException>(error.InnerException);

            var a = new Transform();
            var b = new Transform();
            var inserted = (Transform[])Sequence("InsertAt", typeof(Transform), new[] { a }, b, 0);
            Assert.Equal(new[] { b, a }, inserted);
        }

        [Fact]
        public void RenamingATableRenamesItInTheMatricesListsAndLeavesALongerIdThatStartsTheSame()
        {
            var model = new MatrixTransformAnalysis
            {
                Matrices = new[]
                {
                    new MatrixSettings { ReportContents = new MatrixReportContents { SampleTableIds = "T10,T1" } },
                    new MatrixSettings { ReportContents = new MatrixReportContents { SampleTableIds = "T10" } }
                }
            };
            Call(New("MatrixReportContentCorrector", model), "Correct", new SampleTableReport(), "T1", "T2");

            Assert.Equal("T10,T2", model.Matrices[0].ReportContents.SampleTableIds);
            Assert.Equal("T10", model.Matrices[1].ReportContents.SampleTableIds);
        }

        [Fact]
        public void ReportContentItemsRoundTripThroughTheEditorsXmlFragments()
        {
            var items = new[]
            {
                new TransformContentReportContent { ItemId = "T1", Include = true, SheetName = "Fit" },
                new TransformContentReportContent { ItemId = "T2", Include = false }
            };

            var xml = MatrixTransformAnalysisSerializer.SerializeItems(items, "Content");

            var read = MatrixTransformAnalysisSerializer.DeserializeItems<TransformContentReportContent>(xml);
            Assert.Equal(2, read.Length);
            Assert.Equal("T1", read[0].ItemId);
            Assert.True(read[0].Include);
            Assert.Equal("Fit", read[0].SheetName);
            Assert.Equal("T2", read[1].ItemId);
            Assert.False(read[1].Include);

            Assert.Equal(string.Empty, MatrixTransformAnalysisSerializer.SerializeItems<TransformContentReportContent>(null, "Content"));
            Assert.Null(MatrixTransformAnalysisSerializer.DeserializeItems<TransformContentReportContent>(string.Empty));
        }

        [Fact]
        public void PercentageReferenceLabelsFollowTheLayoutsGroups()
        {
            TransformsSettingsHelper.GetPercentageValues(new Dictionary<int, int>(), out var p0, out var p100);
            Assert.Equal("0", p0);
            Assert.Equal("100", p100);

            TransformsSettingsHelper.GetPercentageValues(new Dictionary<int, int> { { 25, 1 }, { 24, 3 } }, out p0, out p100);
            Assert.Equal("NSB", p0);
            Assert.Equal("B01", p100);

            TransformsSettingsHelper.GetPercentageValues(new Dictionary<int, int> { { 25, 2 }, { 24, 0 } }, out p0, out p100);
            Assert.Equal("NSB1", p0);
            Assert.Equal("100", p100);
        }

        private static readonly Assembly Editor = typeof(TransformsSettingsHelper).Assembly;

        private static object New(string type, params object[] args) =>
            Activator.CreateInstance(Editor.GetType("NormeRex.MatrixTransform.EditorControl." + type, true),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);

        private static object Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method).Invoke(target, args);

        /// <summary>
        /// The hub's AddTransform, as far as the model goes: the factory's generator makes the transform, the collection
        /// builder chooses its inputs and places it, and the matrix settings factory makes its outputs' settings.
        /// </summary>
        private static Transform AddTransform(MatrixTransformAnalysis model, object factory, ClassName className, int position)
        {
            var transform = (Transform)Call(factory, "Create", className);
            Call(New("AnalysisExtensions.TransformCollectionBuilder", model), "Insert", transform, position);
            var matrices = ((IEnumerable<MatrixSettings>)Call(New("MatrixSettingsFactory", model), "Create", transform)).ToArray();
            Call(New("AnalysisExtensions.MatrixCollectionBuilder", model), "Insert", matrices, position);
            return transform;
        }

        private static object Factory(params int[] layoutSampleTypes) =>
            New("TransformFactory", (IReadOnlyList<int>)layoutSampleTypes, new Context(),
                new SupportedMeasurements(new Matrix[0], 12, 8), new Settings());

        private static MatrixTransformAnalysis Protocol() => new MatrixTransformAnalysis
        {
            Raw = new[] { new RawMatrix { Id = "Raw1", Name = "Raw1", Type = RawMatrixType.Endpoint } },
            Matrices = new[] { new MatrixSettings { Id = "Raw1", ReportContents = new MatrixReportContents { SampleTableReplicates = MatrixTransformAnalysisMatrixReportContentsSampleTableReplicates.Average } } }
        };

        [Fact]
        public void TheGeneratorsBuildATransformChainIntoTheProtocol()
        {
            var model = Protocol();
            var factory = Factory(2, 3, 5);

            var blank = AddTransform(model, factory, ClassName.BlankCorrection, 0);
            var expression = AddTransform(model, factory, ClassName.MatrixExpression, 1);
            // A transform put in between: the following transform's input is routed onto its output.
            var factor = AddTransform(model, factory, ClassName.Factor, 1);

            Assert.Equal(new[] { blank, factor, expression }, model.Transforms.Transform);
            Assert.Equal("Raw1", blank.Matrices.Input.Single().Id);
            Assert.Equal(blank.Matrices.Output.Single().Id, factor.Matrices.Input.Single().Id);
            Assert.Equal(factor.Matrices.Output.Single().Id, expression.Matrices.Input.Single().Id);

            // The generators' defaults: the layout's blank type, the expression passing values through.
            Assert.Equal((byte)3, ((TransformSettingsBlankCorrection)blank.Settings.Item).BlankType);
            Assert.Equal("x", ((TransformSettingsMatrixExpression)expression.Settings.Item).Expression);

            // The outputs' settings follow the raw matrix in chain order, each taking its input's replicates setting.
            Assert.Equal(new[] { "Raw1", blank.Matrices.Output[0].Id, factor.Matrices.Output[0].Id, expression.Matrices.Output[0].Id },
                model.Matrices.Select(m => m.Id));
            Assert.All(model.Matrices.Skip(1), m => Assert.Equal(MatrixTransformAnalysisMatrixReportContentsSampleTableReplicates.Average, m.ReportContents.SampleTableReplicates));
        }

        // The transform section describes a step the editor makes by DescriptionBuilder, from the settings the
        // step's generator gives it: the X at Y reduction's cursor, the fit parameter reduction's parameter.
        [Fact]
        public void AnEditorMadeStepIsDescribedFromItsSettings()
        {
            var factory = Factory(2, 3, 5);
            var builder = new NormeRex.PlugIns.TransformDescriptionHelper.DescriptionBuilder(null);
            var context = new NormeRex.PlugIns.TransformDescriptionHelper.DescriptionContext(new Dictionary<int, string> { { 3, "Sample" } }, new string[0]);

            Assert.Equal("The X at which the points of each position cross the cursor Y = 1, interpolated between them.",
                builder.GetDescription(context, (Transform)Call(factory, "Create", ClassName.XYReductionXAtY)));
            Assert.StartsWith("The parameter R2 of ", builder.GetDescription(context, (Transform)Call(factory, "Create", ClassName.XYReductionFitParameter)));
        }

        [Fact]
        public void ATransformWithoutASuitableInputMatrixIsRefused()
        {
            // Only an endpoint matrix stands before it: a scan transform has nothing to read.
            var model = Protocol();
            var error = Assert.Throws<TargetInvocationException>(() => AddTransform(model, Factory(2, 3, 5), ClassName.ScanBlankCorrection, 0));
            Assert.IsType<InvalidOperationException>(error.InnerException);
            Assert.Null(model.Transforms);
        }

        [Fact]
        public void AnEvaluationTableComesAndGoesWithItsReportEntry()
        {
            var model = Protocol();
            var edits = Editor.GetType("NormeRex.MatrixTransform.EditorControl.AnalysisExtensions.MatrixTransformAnalysisExtensions", true);
            edits.GetMethod("AddEvaluationTable").Invoke(null, new object[] { model, "Raw1", assayLayoutsType.Plate, false });
            edits.GetMethod("AddEvaluationTable").Invoke(null, new object[] { model, "Raw1", assayLayoutsType.Plate, false });

            Assert.Equal(model.EvaluationTables.Select(t => t.Id), model.Report.Items.Select(r => r.Id));
            Assert.Equal(2, model.EvaluationTables.Select(t => t.Id).Distinct().Count());
            Assert.Equal("Evaluation #1", model.EvaluationTables[0].Evaluation.Single().Description);
            Assert.True(((EvaluationsTableReport)model.Report.Items[0]).Include);

            var second = model.EvaluationTables[1].Id;
            edits.GetMethod("RemoveEvaluationTableAt").Invoke(null, new object[] { model, 0 });
            Assert.Equal(second, model.EvaluationTables.Single().Id);
            Assert.Equal(second, model.Report.Items.Single().Id);
        }

        [Fact]
        public void AnInsertedTransformShiftsTheOutputVariablesLaterStepsName()
        {
            var expression = new TransformSettingsMatrixExpression { Expression = "tov1.Out + tov3.Out" };
            var evaluation = new EvaluationTableEvaluation { Expression = "TOV2.Out * 2" };
            var model = Protocol();
            model.Transforms = new MatrixTransformAnalysisTransforms
            {
                Transform = new[] { new Transform(), new Transform(), new Transform { Settings = new TransformSettings { Item = expression } } }
            };
            model.EvaluationTables = new[] { new EvaluationTable { Evaluation = new[] { evaluation } } };
            var corrector = New("TransformOutputVariableCorrector", model);

            // A transform inserted at index 1: steps after it move up by one, earlier ones stay.
            Call(corrector, "Correct", 1, true);
            Assert.Equal("tov1.Out + tov4.Out", expression.Expression);
            Assert.Equal("tov3.Out * 2", evaluation.Expression);

            Call(corrector, "Correct", 1, false);
            Assert.Equal("tov1.Out + tov3.Out", expression.Expression);
            Assert.Equal("tov2.Out * 2", evaluation.Expression);
        }

        /// <summary>
        /// The hub as the editor gets it from the protocol's container, the protocol's analysis handed to the hub's own
        /// Model setter (which builds its correctors and matrix collection; ApplyConfigXml's path through the schemas is
        /// tested in TransformEditor2Tests).
        /// </summary>
        private static TransformsDataHub Hub(MatrixTransformAnalysis model)
        {
            var container = new DependencyContainer();
            container.RegisterInstance<ICommonSettings>(new Settings());
            container.RegisterInstance<ISaamProvider>(new Saam());
            var hub = new TransformsDataHub(container);
            hub.ApplyExternalContext(new Context());
            hub.ApplySupportedMeasurements(new SupportedMeasurements(model.GetRawMatrices(), 12, 8));
            typeof(TransformsDataHub).GetProperty("Model").SetValue(hub, model);
            return hub;
        }

        [Fact]
        public void TheHubAddsAndRemovesATransformOnTheProtocolsAnalysis()
        {
            var hub = Hub(Protocol());
            var added = new List<Transform>();
            var removed = new List<int>();
            hub.TransformAdded += (s, e) => added.Add(e.AddedItem);
            hub.TransformRemoved += (s, e) => removed.Add(e.ZIndex);

            hub.AddTransform(ClassName.MatrixExpression, 0);
            var transform = hub.Transforms.Single();
            Assert.Equal(new[] { transform }, added);
            Assert.Equal("Raw1", transform.Matrices.Input.Single().Id);
            Assert.Contains(hub.Matrices, m => m.Id == transform.Matrices.Output[0].Id);
            // The protocol's XML is written anew after the edit.
            Assert.Contains("MatrixExpression", hub.ConfigXml);

            hub.RemoveTransform(0);
            Assert.Equal(new[] { 0 }, removed);
            Assert.Null(hub.Transforms);
            Assert.Equal(new[] { "Raw1" }, hub.Matrices.Select(m => m.Id));
            Assert.DoesNotContain("MatrixExpression", hub.ConfigXml);
        }

        [Fact]
        public void TheHubRefusesToRemoveATransformWhoseOutputIsRead()
        {
            var hub = Hub(Protocol());
            hub.AddTransform(ClassName.BlankCorrection, 0);
            hub.AddTransform(ClassName.MatrixExpression, 1);

            Assert.Throws<InvalidOperationException>(() => hub.RemoveTransform(0));
            Assert.Equal(2, hub.Transforms.Count());

            hub.RemoveTransform(1);
            hub.RemoveTransform(0);
            Assert.Null(hub.Transforms);
        }

        [Fact]
        public void RemovingAStepRenumbersTheReportItemsOfTheLaterStepsOfItsClass()
        {
            var model = Protocol();
            model.Matrices = model.Matrices.Concat(new[] { "F1", "F2", "F3" }.Select(id => new MatrixSettings { Id = id })).ToArray();
            model.Transforms = new MatrixTransformAnalysisTransforms
            {
                Transform = Enumerable.Range(1, 3).Select(i => new Transform
                {
                    ClassName = ClassName.DilutionFactors,
                    Matrices = new TransformMatrices { Input = new[] { new InputMatrix { Id = "Raw1" } }, Output = new[] { new OutputMatrix { Id = "F" + i } } },
                    Settings = new TransformSettings { Item = new TransformSettingsDilutionFactors() },
                    ReportContent = new TransformReportContent { Item = new[] { new TransformContentItem { Id = "Factor" + i, Name = "Factor", Type = TransformContentItemType.SampleTableColumn } } },
                }).ToArray()
            };
            var hub = Hub(model);

            hub.RemoveTransform(0);
            Assert.Equal(new[] { "Factor1", "Factor2" }, hub.Transforms.Select(t => t.ReportContent.Item.Single().Id));
        }

        private sealed class Context : IExternalContext
        {
            public event EventHandler<PropertyChangedEventArgs> PropertyChanged { add { } remove { } }

            public T Resolve<T>() => default(T);
        }

        private sealed class Saam : ISaamProvider
        {
            public void BindHost(ISaamHostControl saamHostControl) { }
            public void UnBindHost(ISaamHostControl saamHostControl = null) { }
            public void Display(NotificationKind kind, SaamMessageType type, bool canClose, bool canSuppress, string message, params LinkAction[] linkActions) { }
            public void Display(Guid id, SaamMessageType type, bool canClose, bool canSuppress, string message, params LinkAction[] linkActions) { }
            public void Remove(NotificationKind notificationKind) { }
            public void Remove(Guid id) { }
            public void RemoveGroup(string groupName) { }
        }

        private sealed class Settings : ICommonSettings
        {
            public string DefaultConcentrations => "1,10,100";
            public double DefaultStartConcentration => 100;
            public double DefaultFactor => 10;
            public double ImportFileSizeLimitMB => 10;
            public ScriptEditorConfiguration ScriptEditorConfiguration => null;
            public BestFitSearch BestFitSearch => null;
            public ProtocolWizardSettings ProtocolWizardSettings => null;
            public ImportConfig ImportConfig => null;
            public void Save(ProtocolWizardSettings settings, bool suppressErrors = false) { }
        }
    }
}
