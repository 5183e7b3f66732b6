namespace NormeRex.Tests
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.ExceptionServices;
    using System.Threading;
    using NormeRex.Data.Layout;
    using NormeRex.Data.Persistence;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Analysis.Helpers;
    using NormeRex.Desktop.LayoutGrid;
    using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.CellIterators;
    using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Formatting;
    using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;
    using Xunit;

    /// <summary>
    /// The rules beneath the layout grid (NormeRex.Desktop.LayoutGrid: where a plate's frames, name and wells land, the
    /// text shown and stored, which matrices are shown, the dose grids' containers) and the rack layout editor control
    /// (NormeRex.Desktop.RackLayoutEditor.Control: its data hub's undo and redo of the layout XML, adding samples and
    /// changing section types). Their screens are WPF (which Mono cannot load); the editor control's classes are
    /// internal, so the tests reach them by name.
    /// </summary>
    public class LayoutGridAndRackEditorTests
    {
        private static readonly Assembly Library = typeof(GridCellIterator).Assembly;

        private static Type ControlType(string name) => Library.GetType("NormeRex.Desktop.RackLayoutEditor.Control." + name, true);

        private static object New(string name, params object[] args) =>
            Activator.CreateInstance(ControlType(name), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);

        private static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static object Get(object target, string property) =>
            target.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

        private static object Sample(object grid, int index) => grid.GetType().GetProperty("Item").GetValue(grid, new object[] { index });

        /// <summary>Keeps the last event arguments a hub event raised.</summary>
        private sealed class Listener
        {
            public EventArgs Last;

            public void On(object sender, EventArgs e) => Last = e;

            public static Listener To(object source, string eventName)
            {
                var listener = new Listener();
                var info = source.GetType().GetEvent(eventName);
                info.AddEventHandler(source, Delegate.CreateDelegate(info.EventHandlerType, listener, typeof(Listener).GetMethod(nameof(On))));
                return listener;
            }
        }

        private static SampleGroupSequence Section(params (int type, int group, int replicates)[] samples) =>
            new SampleGroupSequence { Sample = samples.Select(s => new SampleGroupSequenceSample { TypeId = s.type, Group = s.group, Replicates = s.replicates }).ToArray() };

        /// <summary>A rack layout: fixed standards 1, dynamic unknowns 1 and 2, fixed standards 2.</summary>
        private static string RackLayoutXml() => NormeRexObjectSerializer.SerializeToString(new UserLayoutType
        {
            Type = LayoutType.Rack,
            TypeSpecified = true,
            LayoutDimensions = new UserLayoutTypeLayoutDimensions { Width = 8, Height = 1 },
            SampleTypes = new[]
            {
                new SampleType { Id = 2, Name = "Standard", Colour = "Red", InherentType = InherentType.Calibrator, InherentTypeSpecified = true },
                new SampleType { Id = 3, Name = "Unknown", Colour = "Blue" },
            },
            GroupSequence = new UserLayoutTypeGroupSequence
            {
                Items = new[] { Section((2, 1, 2)), Section((3, 1, 1), (3, 2, 1)), Section((2, 2, 2)) },
                ItemsElementName = new[] { ItemsChoiceType.Sample, ItemsChoiceType.DynamicSample, ItemsChoiceType.Sample },
            },
        });

        /// <summary>Each section of the layout XML as "S"/"D" (fixed/dynamic) and its samples as type:group:replicates.</summary>
        private static string Sections(string xml)
        {
            var layout = NormeRexObjectSerializer.DeserializeString<UserLayoutType>(xml);
            return string.Join(" | ", layout.GroupSequence.Items.Select((section, i) =>
                (layout.GroupSequence.ItemsElementName[i] == ItemsChoiceType.DynamicSample ? "D " : "S ") +
                string.Join(",", section.Sample.Select(s => $"{s.TypeId}:{s.Group}:{s.Replicates}"))));
        }

        private static object LoadedHub()
        {
            var hub = New("RackLayoutDataHub");
            Call(hub, "Load", RackLayoutXml());
            Call(hub, "FillGroupSequence");
            return hub;
        }

        /// <summary>Applies an editor action the way the editor does: the layout takes its result and the hub records it.</summary>
        private static void Apply(object hub, object action)
        {
            Call(hub, "Load", (string)Call(action, "Redo", (string)Get(hub, "XmlSource")));
            Call(hub, "DoAction", action);
        }

        [Fact]
        public void ReplicatesEditedInTheGroupSequenceAreUndoneAndRedone()
        {
            var hub = LoadedHub();
            var changes = Listener.To(hub, "GroupSequenceListPropertyChanged");
            var undone = Listener.To(hub, "UndoClick");
            var grid = Call(hub, "GetGroupSequenceCollection");
            var unknown2 = Sample(grid, 2);

            // The grid keeps the value being edited; the change is recorded against it.
            var editValue = New("ViewModels.SampleViewModel");
            editValue.GetType().GetProperty("Replicates").SetValue(editValue, 1);
            Call(hub, "SetEditValue", editValue);
            unknown2.GetType().GetProperty("Replicates").SetValue(unknown2, 3);

            Apply(hub, Get(changes.Last, "ChangeEditorAction"));
            Assert.Equal("S 2:1:2 | D 3:1:1,3:2:3 | S 2:2:2", Sections((string)Get(hub, "XmlSource")));

            Call(hub, "Undo");
            Assert.Equal("S 2:1:2 | D 3:1:1,3:2:1 | S 2:2:2", Sections((string)Get(hub, "XmlSource")));
            Assert.True((bool)Get(undone.Last, "IsRedoEnable"));
            Assert.False((bool)Get(undone.Last, "IsUndoEnable"));

            Call(hub, "Redo");
            Assert.Equal("S 2:1:2 | D 3:1:1,3:2:3 | S 2:2:2", Sections((string)Get(hub, "XmlSource")));
        }

        [Fact]
        public void SamplesAddedInsideTheDynamicSectionAreDynamicAndNumberedAfterTheirType()
        {
            var hub = LoadedHub();
            var added = Listener.To(hub, "GroupSequenceItemAded");
            var grid = Call(hub, "GetGroupSequenceCollection");
            var selected = new ArrayList { ((IEnumerable)grid).Cast<object>().ElementAt(1) };
            var after = Enum.Parse(ControlType("Helpers.AddSampleType"), "AfterSelection");

            Call(hub, "AddSamples", after, 3, 1, 2, selected, 1);
            var addition = New("UndoRedo.AddRemoveEditorAction", true, Get(added.Last, "Items"));
            Apply(hub, addition);

            Assert.Equal("S 2:1:2 | D 3:1:1,3:3:2,3:2:1 | S 2:2:2", Sections((string)Get(hub, "XmlSource")));
            Call(hub, "Undo");
            Assert.Equal("S 2:1:2 | D 3:1:1,3:2:1 | S 2:2:2", Sections((string)Get(hub, "XmlSource")));
        }

        [Fact]
        public void SamplesAppendedToALayoutWithADynamicSectionAreFixed()
        {
            var hub = LoadedHub();
            var added = Listener.To(hub, "GroupSequenceItemAded");
            var append = Enum.Parse(ControlType("Helpers.AddSampleType"), "Append");

            Call(hub, "AddSamples", append, 2, 2, 1, new ArrayList(), 0);
            Apply(hub, New("UndoRedo.AddRemoveEditorAction", true, Get(added.Last, "Items")));

            Assert.Equal("S 2:1:2 | D 3:1:1,3:2:1 | S 2:2:2,2:3:1,2:4:1", Sections((string)Get(hub, "XmlSource")));
        }

        [Fact]
        public void MakingAFixedSampleDynamicJoinsItToTheDynamicSectionAndUndoSplitsItOff()
        {
            var hub = LoadedHub();
            var changed = Listener.To(hub, "GroupSequenceItemSectionChanged");
            var grid = Call(hub, "GetGroupSequenceCollection");
            var lastStandard = new ArrayList { ((IEnumerable)grid).Cast<object>().ElementAt(3) };

            Call(hub, "MakeSamplesSertainSectionType", lastStandard, false);
            Assert.Equal(new List<int> { 3 }, (List<int>)Get(changed.Last, "Indexes"));
            Apply(hub, New("UndoRedo.ChangeSectionTypeEditorAction", true, Get(changed.Last, "Indexes")));

            Assert.Equal("S 2:1:2 | D 3:1:1,3:2:1,2:2:2", Sections((string)Get(hub, "XmlSource")));
            Call(hub, "Undo");
            Assert.Equal("S 2:1:2 | D 3:1:1,3:2:1 | S 2:2:2", Sections((string)Get(hub, "XmlSource")));
        }

        [Fact]
        public void AGridPlacesColumnHeadersRowHeadersTheMatrixNameAndThenTheWells()
        {
            // A plate of 3 columns by 2 rows, one cell a well, with a matrix header row.
            var iterator = new GridCellIterator(new LayoutGridStyle { IncludeMatrixHeaders = true }, new GridContentSize(1, 3, 2, 6, 1, 1));
            string At(IEnumerable<CellAddress> cells) => string.Join(" ", cells.Select(c => $"{c.StartRow},{c.StartColumn}:{c.Width}x{c.Height}"));

            Assert.Equal("0,1:1x1 0,2:1x1 0,3:1x1", At(iterator.GetHorizontalFrame()));
            Assert.Equal("2,0:1x1 3,0:1x1", At(iterator.GetVerticalFrame().Take(2)));
            Assert.Equal("1,1:3x1", At(iterator.GetNameCell()));
            Assert.Equal("2,1:1x1 2,2:1x1 2,3:1x1 3,1:1x1 3,2:1x1 3,3:1x1", At(iterator.GetContentCells()));
        }

        [Fact]
        public void AListShowsEachMatrixAsAColumnOfPositionsUnderItsName()
        {
            // Two matrices of three positions, one cell a position, with a matrix header row.
            var iterator = new NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Factories.ListCellIteratorFactory(
                new LayoutGridStyle { IncludeMatrixHeaders = true }, new GridContentSize(2, 3, 1, 3, 1, 1)).Create();
            string At(IEnumerable<CellAddress> cells) => string.Join(" ", cells.Select(c => $"{c.StartRow},{c.StartColumn}"));

            Assert.Equal("", At(iterator.GetHorizontalFrame()));
            Assert.Equal("1,0 2,0 3,0", At(iterator.GetVerticalFrame().Take(3)));
            Assert.Equal("0,1", At(iterator.GetNameCell()));
            Assert.Equal("1,1 2,1 3,1", At(iterator.GetContentCells()));
            Assert.Equal("0,2", At(iterator.GetNameCell()));
            Assert.Equal("1,2 2,2 3,2", At(iterator.GetContentCells()));
        }

        [Fact]
        public void ExpressionCellsAreShownInTheUsersCultureAndStoredInvariant()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var formatter = new StringCellValidatorFormatter(new[] { StringMatrixFormattingType.Expression, StringMatrixFormattingType.Numeric });
                var expression = new DataPointReference(0, 0, 1, 0);
                var number = new DataPointReference(0, 1, 1, 0);

                Assert.Equal("x*1,5", formatter.ToVisual(expression, "x*1.5"));
                Assert.Equal("x*1.5", formatter.ToData(expression, "x*1,5"));
                Assert.True(formatter.Validate(expression, "any text"));
                Assert.False(formatter.Validate(number, "x"));
                Assert.Equal("2.5", formatter.ToData(number, "2,5"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void NumericCellsShowTheMatrixFormattingAndStoreInvariantText()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var formatter = new NumericCellValidatorFormatter(new[]
                {
                    new MatrixNumericalFormatting { Type = MatrixNumericalFormattingType.DecimalPlaces, Precision = 2 },
                });
                var well = new DataPointReference(0, 0, 4, 0);

                Assert.Equal("2,35", formatter.ToVisual(well, "2.346"));
                Assert.True(formatter.Validate(well, "1,5"));
                Assert.False(formatter.Validate(well, "x1"));
                Assert.Equal("1.5", formatter.ToData(well, "1,5"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        private static Container<double> Doses(params double[] doses) =>
            new Container<double>(new Matrix1D<double>(doses.Select(d => new Position1D<double>(d))));

        [Fact]
        public void SeveralNamedMatricesAreShownTogetherUnlessOneIsAsked()
        {
            var container = Doses(1, 2);
            container.Add(new Matrix1D<double>(new[] { new Position1D<double>(3), new Position1D<double>(4) }));
            var containers = new Containers<double>(new[] { container }, new[] { "Raw", "Ratio" });
            var selector = new LayoutVisualDataSelector<double>(containers);

            Assert.Equal(new[] { 0, 1 }, selector.SelectData(0).Select(r => r.Matrix));
            Assert.Equal(new[] { 1 }, selector.SelectData(0, 1).Select(r => r.Matrix));
        }

        [Fact]
        public void APlatesSettingsGridShowsThatPlatesLayoutContainer()
        {
            var plate1 = new LayoutDetails.Container(new[] { new LayoutDetails.SampleInfo(2, 1), new LayoutDetails.SampleInfo(3, 1) });
            var plate2 = new LayoutDetails.Container(new[] { new LayoutDetails.SampleInfo(3, 2), new LayoutDetails.SampleInfo(2, 1) });
            var layout = new LayoutDetails.Layout(new SampleType[0], 2, 1, new[] { plate1, plate2 });

            // The grid's containers: 0 is the settings shared by all plates, n is plate n.
            Assert.Same(plate2, layout.WithLeadingContainer(false, 2).GetCorrespondingContainer(2));
            Assert.Same(plate1, layout.WithLeadingContainer(false, 1).GetCorrespondingContainer(1));
            Assert.Same(layout, layout.WithLeadingContainer(true, 2));
        }
    }
}
