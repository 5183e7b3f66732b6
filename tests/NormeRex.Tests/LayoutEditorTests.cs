namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using NormeRex.Data;
    using NormeRex.Data.Layout;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Controls.LayoutEditor;
    using NormeRex.Desktop.Controls.LayoutEditor.FillSettings;
    using NormeRex.Desktop.Controls.LayoutEditor.Models;
    using NormeRex.Desktop.Controls.LayoutEditor.UndoRedo;
    using NormeRex.Desktop.Controls.LayoutEditor.ViewModels;
    using NormeRex.Desktop.LayoutDialog;
    using NormeRex.Layout.Sampling.Models;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using Xunit;
    using Layout = NormeRex.Data.Layout.LayoutDetails.Layout;

    /// <summary>
    /// The layout editor beneath its screens: the Layout Editor program opens a layout file in the
    /// <see cref="LayoutEditorDialog"/> (a WPF window, which Mono cannot load), whose editor works on the layout held
    /// in its container's <see cref="LayoutBuilder"/> with the fill settings, the user's stored fill defaults and the
    /// undo history registered there; the program writes the saved layout back to the file.
    /// </summary>
    public class LayoutEditorTests : IDisposable
    {
        private const int Unused = 1;
        private const int Standard = 2;
        private const int Unknown = 3;

        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        private readonly DependencyContainer container = new DependencyContainer();
        private readonly MemoryStorage storage = new MemoryStorage();

        public LayoutEditorTests()
        {
            container.RegisterInstance<IPrimitiveStorage>(storage);
        }

        public void Dispose()
        {
            container.Dispose();
            Directory.Delete(folder, true);
        }

        private static SampleType[] SampleTypes() => new[]
        {
            new SampleType { Id = Unused, Name = "Unused", Colour = "#FFFFFFFF" },
            new SampleType { Id = Standard, Name = "Std", Colour = "#FF0000FF" },
            new SampleType { Id = Unknown, Name = "Unk", Colour = "#FF00FF00" },
        };

        /// <summary>A 2 x 3 plate layout as the layout files hold it; all positions unused unless given.</summary>
        private static UserLayoutType PlateLayout(params (int TypeId, int Group)[] positions)
        {
            return new UserLayoutType
            {
                LayoutDimensions = new UserLayoutTypeLayoutDimensions { Width = 3, Height = 2 },
                SampleTypes = SampleTypes(),
                SingleLayoutLight = new UserLayoutTypeSingleLayoutLight
                {
                    NumPositions = 6,
                    LayoutPositions = Enumerable.Range(0, 6).Select(i => new UserLayoutTypeSingleLayoutLightLayoutPos
                    {
                        Id = i + 1,
                        TypeId = i < positions.Length ? positions[i].TypeId : Unused,
                        Group = i < positions.Length ? positions[i].Group : 0,
                    }).ToArray(),
                },
            };
        }

        /// <summary>The editor's container as the dialog makes it for a layout (and population), with the editor's services.</summary>
        private IDependencyContainer EditorContainer(LayoutEditorPopulation population, UserLayoutType layout)
        {
            var method = typeof(LayoutEditorDialog).GetMethod("CreateEditorContainer", BindingFlags.Instance | BindingFlags.NonPublic);
            var editorContainer = (IDependencyContainer)method.Invoke(new LayoutEditorDialog(container), new object[] { population, layout });
            return editorContainer.RegisterEditorTypes();
        }

        private static (int TypeId, int Group)[] Positions(Layout layout, int container = 0) =>
            layout.Containers[container].Positions.Select(p => (p.TypeId, p.Group)).ToArray();

        private static ICommand<Layout> EditorCommand(string name, params object[] arguments) =>
            (ICommand<Layout>)Activator.CreateInstance(typeof(LayoutBuilder).Assembly.GetType("FillSettingsEditorHost." + name, true), arguments);

        [Fact]
        public void ALayoutFileIsFilledInTheEditorAndWrittenBack()
        {
            // The program reads the file and opens the dialog with no population: the layout's own is taken.
            var file = Path.Combine(folder, "layout.xml");
            File.WriteAllText(file, PlateLayout().SerializeToString());
            var editorContainer = EditorContainer(null, File.ReadAllText(file).DeserializeString<UserLayoutType>());

            var settings = editorContainer.Resolve<FillEditSettingsViewModel>();
            settings.SelectedSampleType = settings.SampleTypes.Single(t => t.Id == Standard);
            settings.Replicates = 2;
            settings.IsIncrement = true;
            settings.IsFillDirectionByRow = true;
            settings.IsRectangularFill = false;
            var builder = editorContainer.Resolve<LayoutBuilder>();
            builder.Fill(new Range<int>(0, 3), settings);

            File.WriteAllText(file, builder.UserLayout.ToUserLayout().SerializeToString());
            var written = File.ReadAllText(file).DeserializeString<UserLayoutType>().ToLayoutDetails();
            Assert.Equal(new[] { (Standard, 1), (Standard, 1), (Standard, 2), (Standard, 2), (Unused, 0), (Unused, 0) }, Positions(written));
            Assert.Equal(3, written.Width);
            Assert.False(written.IsMultiple);
        }

        [Fact]
        public void ReplicatesFillDownTheColumnsWhenTheFillIsNotByRow()
        {
            var editorContainer = EditorContainer(null, PlateLayout());
            var settings = editorContainer.Resolve<FillEditSettingsViewModel>();
            settings.SelectedSampleType = settings.SampleTypes.Single(t => t.Id == Unknown);
            settings.Replicates = 2;
            settings.IsIncrement = true;
            settings.IsFillDirectionByRow = false;
            settings.IsRectangularFill = false;
            var builder = editorContainer.Resolve<LayoutBuilder>();

            var filled = builder.Fill(new Range<int>(0, 5), settings);

            // Column by column: positions 0 and 3 are group 1, 1 and 4 group 2, 2 and 5 group 3.
            Assert.Equal(new[] { (Unknown, 1), (Unknown, 2), (Unknown, 3), (Unknown, 1), (Unknown, 2), (Unknown, 3) }, Positions(builder.UserLayout));
            Assert.Equal(6, filled.Count);
        }

        [Fact]
        public void TheNextGroupOfASampleTypeFollowsItsHighestGroupOnThePlate()
        {
            var editorContainer = EditorContainer(null, PlateLayout((Standard, 1), (Standard, 2), (Unknown, 1)));
            var settings = editorContainer.Resolve<FillEditSettingsViewModel>();

            settings.SelectedSampleType = settings.SampleTypes.Single(t => t.Id == Standard);
            Assert.Equal(3, settings.Group);
            settings.SelectedSampleType = settings.SampleTypes.Single(t => t.Id == Unknown);
            Assert.Equal(2, settings.Group);

            // The unused type keeps the group as it is, and fills with group 0 whatever the settings say.
            settings.SelectedSampleType = settings.SampleTypes.Single(t => t.Id == Unused);
            Assert.Equal(2, settings.Group);
            var builder = editorContainer.Resolve<LayoutBuilder>();
            builder.Fill(new Range<int>(4, 5), settings);
            Assert.Equal((Unused, 0), Positions(builder.UserLayout)[5]);
        }

        [Fact]
        public void ErasingAGroupRenumbersTheHigherGroupsOfItsType()
        {
            var editorContainer = EditorContainer(null, PlateLayout((Standard, 1), (Standard, 2), (Standard, 2), (Standard, 3), (Unknown, 2)));
            var builder = editorContainer.Resolve<LayoutBuilder>();
            var changes = 0;
            builder.LayoutContainerChanged += () => changes++;

            builder.EraseSample(1);

            Assert.Equal(new[] { (Standard, 1), (Unused, 0), (Unused, 0), (Standard, 2), (Unknown, 2), (Unused, 0) }, Positions(builder.UserLayout));
            Assert.True(changes > 0);
        }

        [Fact]
        public void AddedAndRemovedPlatesAreUndoneAndRedoneInTurn()
        {
            var editorContainer = EditorContainer(null, PlateLayout((Standard, 1)));
            var layout = editorContainer.Resolve<LayoutBuilder>().UserLayout;
            var stack = editorContainer.Resolve<UndoRedoStack<Layout>>();
            var executed = 0;
            stack.UndoRedoExecuted += command => executed++;
            var second = new LayoutDetails.Container(Enumerable.Repeat(new LayoutDetails.SampleInfo(Unknown, 1), 6));

            stack.Do(EditorCommand("InsertContainerCommand", second, 1), layout);
            Assert.Equal(2, layout.Containers.Count);
            Assert.True(layout.IsMultiple);
            stack.Do(EditorCommand("RemoveContainerCommand", 0), layout);
            Assert.Same(second, layout.Containers.Single());

            stack.Undo(layout);
            Assert.Equal((Standard, 1), Positions(layout)[0]);
            Assert.Same(second, layout.Containers[1]);
            stack.Undo(layout);
            Assert.Single(layout.Containers);
            Assert.False(stack.CanUndo);

            stack.Redo(layout);
            Assert.Equal(2, layout.Containers.Count);
            Assert.Equal(3, executed);

            // A new edit drops what could still be redone.
            stack.Do(EditorCommand("ContainerMoveCommand", 1, 0), layout);
            Assert.Same(second, layout.Containers[0]);
            Assert.False(stack.CanRedo);
        }

        [Fact]
        public void RemovingAPlateMovesTheCurveReferencesPastItToTheLastPlate()
        {
            var plates = Enumerable.Range(0, 3).Select(i => new LayoutDetails.Container(Enumerable.Repeat(new LayoutDetails.SampleInfo(Standard, 1), 6))).ToList();
            plates[0].UseCurveType = Standard;
            plates[0].UseCurveContainer = 3;
            plates[2].UseCurveType = Standard;
            plates[2].UseCurveContainer = 1;
            var layout = new Layout(SampleTypes(), 3, 2, plates, true);
            var stack = new UndoRedoStack<Layout>();

            stack.Do(EditorCommand("RemoveContainerCommand", 1), layout);

            // Curve container numbers count from 1; plate 3's curve is now that of the last plate (2).
            Assert.Equal(2, layout.Containers[0].UseCurveContainer);
            Assert.Equal(1, layout.Containers[1].UseCurveContainer);
            stack.Undo(layout);
            Assert.Equal(3, layout.Containers[0].UseCurveContainer);
            Assert.Equal(3, layout.Containers.Count);
        }

        [Fact]
        public void RemovingAPlateShiftsTheCurveReferencesPastItDownByOne()
        {
            var plates = Enumerable.Range(0, 4).Select(i => new LayoutDetails.Container(Enumerable.Repeat(new LayoutDetails.SampleInfo(Standard, 1), 6))).ToList();
            plates[0].UseCurveType = Standard;
            plates[0].UseCurveContainer = 3;
            var layout = new Layout(SampleTypes(), 3, 2, plates, true);

            new UndoRedoStack<Layout>().Do(EditorCommand("RemoveContainerCommand", 1), layout);

            // Plate 3 is now the second of the three plates left, not the last.
            Assert.Equal(2, layout.Containers[0].UseCurveContainer);
        }

        [Fact]
        public void TheUsersFillDefaultsAreKeptAndStartTheNextEditor()
        {
            var first = new UserSettings(storage);
            // The stored defaults: increment, fill by row, replicates by row, show the settings, one replicate.
            Assert.True(first.IsIncrement && first.FillDirection && first.ReplicatesDirection && first.DisplaySettings);
            Assert.False(first.RectangularFill);
            Assert.Equal(1, first.Replicates);

            first.Replicates = 3;
            first.RectangularFill = true;
            first.FillDirection = false;

            var settings = EditorContainer(null, PlateLayout()).Resolve<FillEditSettingsViewModel>();
            Assert.Equal(3, settings.Replicates);
            Assert.True(settings.IsRectangularFill);
            Assert.False(settings.IsFillDirectionByRow);
            Assert.True(settings.IsIncrement);
        }

        [Fact]
        public void TheFillSettingsDialogOffersTheDirectionOnlyForMoreThanOneLineAndReportsOkAsApplied()
        {
            var editorContainer = EditorContainer(null, PlateLayout());
            var host = typeof(LayoutBuilder).Assembly;
            var dialogType = host.GetType("FillSettingsEditorHost.FillSettingsEditor", true);
            var dialog = Activator.CreateInstance(dialogType, editorContainer);
            var settings = editorContainer.Resolve<FillEditSettingsViewModel>();
            settings.IsRectangularFill = true;
            var range = Activator.CreateInstance(host.GetType("FillSettingsEditorHost.PageRange", true));
            var type = range.GetType();

            // Positions 0 and 2 share the first row of the 3-wide plate; 0 and 3 share a column; 0 and 4 span both.
            foreach (var (end, available) in new[] { (2, false), (3, false), (4, true) })
            {
                type.GetProperty("Start").SetValue(range, 0);
                type.GetProperty("End").SetValue(range, end);
                dialogType.GetMethod("UpdateIsSingleLine").Invoke(dialog, new[] { range });
                Assert.Equal(available, (bool)dialogType.GetProperty("IsFillDirectionSelectionAvailable").GetValue(dialog));
            }

            // The fill behaviour applies the preview on OK and discards it on Cancel, under the names it reads.
            var results = new System.Collections.Generic.List<object>();
            var resultChosen = dialogType.GetEvent("ResultChosen");
            var state = host.GetType("FillSettingsEditorHost.SelectionState", true);
            var record = typeof(Recorder).GetMethod(nameof(Recorder.Record)).MakeGenericMethod(state);
            resultChosen.AddEventHandler(dialog, Delegate.CreateDelegate(resultChosen.EventHandlerType, new Recorder(results), record));
            ((System.Windows.Input.ICommand)dialogType.GetProperty("OkCommand").GetValue(dialog)).Execute(null);
            ((System.Windows.Input.ICommand)dialogType.GetProperty("CancelCommand").GetValue(dialog)).Execute(null);
            Assert.Equal(new[] { Enum.Parse(state, "Apply"), Enum.Parse(state, "Cancel") }, results);
            Assert.Equal(Enum.Parse(state, "Applied"), results[0]);
        }

        private class Recorder
        {
            private readonly System.Collections.Generic.List<object> results;

            public Recorder(System.Collections.Generic.List<object> results) => this.results = results;

            public void Record<T>(T value) => results.Add(value);
        }

        [Fact]
        public void WithNoLayoutTheEditorStartsOnThePopulationsDefault()
        {
            var population = new LayoutEditorPopulation
            {
                Width = 3,
                Height = 2,
                SampleTypes = SampleTypes(),
                Rules = new LayoutEditorPopulationRule[0],
                Default = "2,1,2,1,3,1,1,0,1,0,1,0",
                IsMultiple = true,
            };

            var builder = EditorContainer(population, null).Resolve<LayoutBuilder>();

            Assert.Equal(new[] { (Standard, 1), (Standard, 1), (Unknown, 1), (Unused, 0), (Unused, 0), (Unused, 0) }, Positions(builder.UserLayout));
            Assert.True(builder.IsMultiPlate);
            Assert.Equal(2, builder.AssayLayouts.Height);
        }
    }
}
