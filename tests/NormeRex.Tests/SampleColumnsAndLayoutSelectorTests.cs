namespace NormeRex.Tests
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using NormeRex.Data;
    using NormeRex.Data.Layout;
    using NormeRex.Data.MatrixTransform;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Controls;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.LayoutRendering;
    using NormeRex.PlugIns.PropertyGrid;
    using NormeRex.PlugIns.Validation;
    using NormeRex.UserLayout.Selector;
    using Xunit;
    using Layout = NormeRex.Data.Layout.LayoutDetails.Layout;

    /// <summary>
    /// The sample table columns editor beneath its popup, which loads the custom columns stored
    /// in a transform's setting, reports their summary and validity to the property editor and writes them back; and
    /// the user layout selector's item settings, whose equality decides whether the selector redraws its items.
    /// The editor's model is internal and its control WPF (which Mono cannot load), so the model is made by name and
    /// used through its public IColumnEditorContext. No qualification column is loaded: its rule symbols hold WPF images.
    /// </summary>
    public class SampleColumnsAndLayoutSelectorTests
    {
        private static IColumnEditorContext CreateEditorContext() =>
            (IColumnEditorContext)Activator.CreateInstance(
                typeof(IColumnEditorContext).Assembly.GetType("NormeRex.Desktop.Controls.ColumnCollectionModel", true), true);

        /// <summary>The columns as the popup reads them from the property's value, and writes them back.</summary>
        private static SampleTableColumnBase[] RoundTrip(params SampleTableColumnBase[] columns)
        {
            var value = MtaSerializer.Serialize(new SampleTableCustomColumnsReport { Items = columns }, "SampleTableCustomColumns");
            return MtaSerializer.Deserialize<SampleTableCustomColumnsReport>(value).Items;
        }

        [Fact]
        public void TheColumnsEditorLoadsTheStoredColumnsSumsThemUpAndWritesThemBack()
        {
            var context = new ProtocolContext(false, new Facade("m1", "OD"));
            var editor = CreateEditorContext();

            editor.InitData(RoundTrip(
                new SampleColumn { Name = "S", IncludeIcons = true, GroupNumbers = SampleGroupNumbers.UseGroupsUnlessFewerThanTwo },
                new MatrixColumn { MatrixId = "m1", XYData = XYDataDisplayType.XYPairs },
                new PositionColumn { Name = "Well" }), context);

            Assert.True(editor.IsValid);
            Assert.Equal("Sample (S), Matrix - OD, Position (Well)", editor.GetSummary());
            var written = RoundTrip(editor.GetData());
            var sample = Assert.IsType<SampleColumn>(written[0]);
            Assert.Equal(SampleGroupNumbers.UseGroupsUnlessFewerThanTwo, sample.GroupNumbers);
            Assert.True(sample.IncludeIcons);
            var matrix = Assert.IsType<MatrixColumn>(written[1]);
            Assert.Equal("m1", matrix.MatrixId);
            Assert.Equal(XYDataDisplayType.XYPairs, matrix.XYData);
            Assert.False(matrix.ContainerSpecified);
            Assert.Equal("Well", Assert.IsType<PositionColumn>(written[2]).Name);
        }

        [Fact]
        public void AMatrixColumnWhoseMatrixTheProtocolLacksMakesTheColumnsInvalid()
        {
            var editor = CreateEditorContext();

            editor.InitData(new SampleTableColumnBase[] { new SampleColumn(), new MatrixColumn { MatrixId = "gone" } },
                new ProtocolContext(false, new Facade("m1", "OD")));

            Assert.False(editor.IsValid);
            Assert.Equal("The Matrix -  column has some invalid settings. The specified matrix id gone is not correct.", editor.ValidationError);

            // Loaded again (the dialog discarded, the value bound anew), only the new columns count.
            editor.InitData(new SampleTableColumnBase[0], new ProtocolContext(false));
            Assert.True(editor.IsValid);
            Assert.Equal("(No columns specified)", editor.GetSummary());
        }

        [Fact]
        public void WithPlexContainersAMatrixColumnKeepsItsContainerAndAnUnknownOneFallsBackToTheFirst()
        {
            var context = new ProtocolContext(true, new Facade("m1", "OD"));
            var editor = CreateEditorContext();

            editor.InitData(new SampleTableColumnBase[]
            {
                new MatrixColumn { MatrixId = "m1", Container = 2, ContainerSpecified = true },
                new MatrixColumn { MatrixId = "m1", Container = 7, ContainerSpecified = true },
            }, context);

            Assert.Equal("Matrix - OD [B], Matrix - OD [A]", editor.GetSummary());
            var written = editor.GetData().Cast<MatrixColumn>().ToArray();
            Assert.Equal(new[] { 2, 1 }, written.Select(c => c.Container));
            Assert.All(written, c => Assert.True(c.ContainerSpecified));
        }

        [Fact]
        public void AQualificationReferenceMustBeNamedAsAVariableAndKeepsItsContainer()
        {
            var context = new ProtocolContext(true, new Facade("m1", "OD"));
            var modelType = typeof(IColumnEditorContext).Assembly.GetType("NormeRex.Desktop.Controls.QualificationReferenceModel", true);
            ValidationResult Validate(object model) => (ValidationResult)modelType.GetMethod("Validate").Invoke(model, null);

            var named = Activator.CreateInstance(modelType, new QualificationColumnReference { Id = "od_1.a", Container = 2 }, context);
            var misnamed = Activator.CreateInstance(modelType, new QualificationColumnReference { Id = "1a" }, context);

            Assert.True(Validate(named).IsSuccess);
            var written = (QualificationColumnReference)modelType.GetMethod("GetDataModel").Invoke(named, null);
            Assert.Equal(2, written.Container);
            Assert.True(written.ContainerSpecified);
            var error = Validate(misnamed);
            Assert.False(error.IsSuccess);
            Assert.Equal("Please specify a valid reference name.", error.ErrorMessage.ToString());
        }

        [Fact]
        public void TheLayoutSelectorRedrawsAnItemOnlyWhenItsSettingsDiffer()
        {
            var layout = new UserLayoutType
            {
                LayoutDimensions = new UserLayoutTypeLayoutDimensions { Width = 2, Height = 1 },
                SampleTypes = new[] { new SampleType { Id = 0, Name = "Unused", Colour = "#FFFFFFFF" } },
                SingleLayoutLight = new UserLayoutTypeSingleLayoutLight
                {
                    NumPositions = 2,
                    LayoutPositions = new[] { new UserLayoutTypeSingleLayoutLightLayoutPos { Id = 1 }, new UserLayoutTypeSingleLayoutLightLayoutPos { Id = 2 } },
                },
            }.ToLayoutDetails();
            VisualUserLayoutSettings Settings(Layout userLayout, string caption) => new VisualUserLayoutSettings
            {
                UserLayout = userLayout,
                Caption = caption,
                PositionType = PositionType.Square,
                PreviewMode = PreviewMode.All,
                FontFamily = "Tahoma",
            };

            Assert.Equal(FactorDisplay.BracketedRatio, new VisualUserLayoutSettings().FactorDisplay);
            Assert.True(Settings(layout, "Plate 1").Equals(Settings(layout, "Plate 1")));
            Assert.False(Settings(layout, "Plate 1").Equals(Settings(layout, "Plate 2")));
            // Layouts are compared by reference: an equal copy of the layout is drawn again.
            var copy = layout.ToUserLayout().ToLayoutDetails();
            Assert.False(Settings(layout, "Plate 1").Equals(Settings(copy, "Plate 1")));
        }

        /// <summary>The protocol as the property editor's external context offers it to the popup.</summary>
        private sealed class ProtocolContext : IProtocolContext
        {
            public ProtocolContext(bool usePlexContainers, params IMatrixFacade[] matrices)
            {
                Measurements = new SupportedMeasurements(Array.Empty<Matrix>(), 12, 8, usePlexContainers);
                MatrixCollection = new MatrixList(matrices);
                ContainerIds = usePlexContainers
                    ? new ISelectableValue<int>[] { new Selectable<int>(1, "A"), new Selectable<int>(2, "B") }
                    : new ISelectableValue<int>[] { new Selectable<int>(0, "Plate") };
            }

            public event EventHandler<PropertyChangedEventArgs> PropertyChanged { add { } remove { } }

            public T Resolve<T>() => default(T);

            public Layout Layout => null;
            public Containers<double> Containers => null;
            public SupportedMeasurements Measurements { get; }
            public IReadOnlyList<string> PlateIDs => new string[0];
            public IReadOnlyList<ISelectableValue<int>> ContainerIds { get; }
            public MatrixTransformAnalysis Mta { get; } = new MatrixTransformAnalysis();
            public IMatrixCollection MatrixCollection { get; }
        }

        private sealed class MatrixList : IMatrixCollection
        {
            private readonly IMatrixFacade[] matrices;

            public MatrixList(IMatrixFacade[] matrices) => this.matrices = matrices;

            public int Count => matrices.Length;
            public IMatrixFacade this[string matrixId] => matrices.Single(m => m.Id == matrixId);
            public bool Contains(string matrixId) => matrices.Any(m => m.Id == matrixId);
            public IEnumerator<IMatrixFacade> GetEnumerator() => ((IEnumerable<IMatrixFacade>)matrices).GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
            public IReadOnlyList<IMatrixFacade> Numeric => throw new NotSupportedException();
            public IReadOnlyList<IMatrixFacade> Field => throw new NotSupportedException();
            public MatrixSettings GetSettings(string matrixId) => throw new NotSupportedException();
            public bool TryGetValue(string matrixId, out IMatrixFacade value) => throw new NotSupportedException();
            public int GetIndex(IMatrixFacade matrix) => throw new NotSupportedException();
            public SupportedMeasurements BuildExtended(SupportedMeasurements raw) => throw new NotSupportedException();
        }

        private sealed class Facade : IMatrixFacade
        {
            public Facade(string id, string name)
            {
                Id = id;
                Name = name;
            }

            public string Id { get; }
            public string Name { get; }
            public MatrixType Type => MatrixType.Endpoint;
            public MatrixFieldType FieldType => MatrixFieldType.Numeric;
            public int ZIndex => 0;
            public bool IsRaw => true;
            public MatrixNumericalFormatting NumericalFormatting => null;
            public string FlagLabel => null;
            public MatrixXAxisTimeViewType TimeScale => default(MatrixXAxisTimeViewType);
            public Matrix GetDefinition() => throw new NotSupportedException();
            public MatrixSettings GetSettings() => throw new NotSupportedException();
            public string GetName(int zContainerIndex) => Name;
            public bool IsExcluded(int zContainerIndex) => false;
            public MatrixAxis GetAxis(int zAxisIndex) => throw new NotSupportedException();
            public void Exclude(int zContainerIndex, string substituteName) => throw new NotSupportedException();
            public string GetTitle(int zContainerIndex) => Name;
            public string GetUnits(int zContainerIndex) => null;
        }
    }
}
