namespace NormeRex.Tests
{
    using System;
    using System.Collections;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.ExceptionServices;
    using System.Xml;
    using NormeRex.Data.Layout;
    using NormeRex.Data.Persistence;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.ExcelChartEditor;
    using NormeRex.Desktop.PlateCanvas;
    using NormeRex.Desktop.RackLayoutEditor.Exceptions;
    using Xunit;

    /// <summary>
    /// Desktop controls, part 2: the rack layout editor's editing (<c>RackLayoutEditorSession</c>, which
    /// the rack layout editor control drives and the layout dialog's <c>ShowRack</c> opens for the Layout Editor program
    /// and the wizard's layout step), the plate canvas's XYZ well heat map and the Excel chart editor's writing of a chart's
    /// customization into the protocol. The control, its window and the
    /// canvas are WPF (which Mono cannot load); the session is internal, so it is reached by name.
    /// </summary>
    public class DesktopControls4Tests
    {
        private static readonly Assembly Library = typeof(XYZHeatmapCellViewModel).Assembly;

        private static Type ControlType(string name) => Library.GetType("NormeRex.Desktop.RackLayoutEditor.Control." + name, true);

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

        private static SampleGroupSequence Section(params (int type, int group, int replicates)[] samples) =>
            new SampleGroupSequence { Sample = samples.Select(s => new SampleGroupSequenceSample { TypeId = s.type, Group = s.group, Replicates = s.replicates }).ToArray() };

        /// <summary>A rack of 4: fixed standards 1 (2 replicates), dynamic unknowns 1 and 2, fixed standards 2.</summary>
        private static UserLayoutType Rack() => new UserLayoutType
        {
            Type = LayoutType.Rack,
            TypeSpecified = true,
            LayoutDimensions = new UserLayoutTypeLayoutDimensions { Width = 4, Height = 1 },
            SampleTypes = new[]
            {
                new SampleType { Id = 2, Name = "Standard", Colour = "Red" },
                new SampleType { Id = 3, Name = "Unknown", Colour = "Blue" },
            },
            GroupSequence = new UserLayoutTypeGroupSequence
            {
                Items = new[] { Section((2, 1, 2)), Section((3, 1, 1), (3, 2, 1)), Section((2, 2, 1)) },
                ItemsElementName = new[] { ItemsChoiceType.Sample, ItemsChoiceType.DynamicSample, ItemsChoiceType.Sample },
            },
        };

        private static object Session(UserLayoutType layout) =>
            Activator.CreateInstance(ControlType("RackLayoutEditorSession"), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { layout }, null);

        /// <summary>The grid row (a sample's editor view model) at an index.</summary>
        private static object Row(object session, int index) => ((IEnumerable)Get(session, "Samples")).Cast<object>().ElementAt(index);

        /// <summary>Each section of a layout as "S"/"D" (fixed/dynamic) and its samples as type:group:replicates.</summary>
        private static string Sections(UserLayoutType layout) =>
            string.Join(" | ", layout.GroupSequence.Items.Select((section, i) =>
                (layout.GroupSequence.ItemsElementName[i] == ItemsChoiceType.DynamicSample ? "D " : "S ") +
                string.Join(",", section.Sample.Select(s => $"{s.TypeId}:{s.Group}:{s.Replicates}"))));

        private static string Sections(object session) => Sections(NormeRexObjectSerializer.DeserializeString<UserLayoutType>((string)Get(session, "XmlSource")));

        [Fact]
        public void SamplesAddedNextToAFixedSectionAreFixedAndTheSavedRackIsPaddedToWholeRows()
        {
            var session = Session(Rack());
            var after = Enum.Parse(ControlType("Helpers.AddSampleType"), "AfterSelection");

            // Two unknowns added after the last unknown, next to the fixed standards: fixed, numbered after the type's groups.
            Call(session, "AddSamples", after, 3, 2, 1, new ArrayList { Row(session, 2) });
            var saved = (UserLayoutType)Call(session, "Save");

            Assert.Equal("S 2:1:2 | D 3:1:1,3:2:1 | S 3:3:1,3:4:1,2:2:1", Sections(saved));
            var rack = saved.ToLayoutDetailsRack();
            Assert.Equal(8, rack.NumPositions);
            Assert.Equal(new[] { 2, 2, 3, 3, 3, 3, 2, LayoutDetails.UnusedType }, rack.Positions.Select(p => p.TypeId).ToArray());
            Assert.Equal(2, rack.Height);
        }

        [Fact]
        public void AGroupEditedInTheGridIsRecordedAndUndoneAndTheGridIsBuiltAgain()
        {
            var session = Session(Rack());
            var unknown2 = Get(Row(session, 2), "Sample");

            Call(session, "BeginEdit", unknown2);
            unknown2.GetType().GetProperty("Group").SetValue(unknown2, 5);
            Assert.Equal("S 2:1:2 | D 3:1:1,3:5:1 | S 2:2:1", Sections(session));
            Assert.True((bool)Get(session, "CanUndo"));

            Call(session, "Undo");
            Assert.Equal("S 2:1:2 | D 3:1:1,3:2:1 | S 2:2:1", Sections(session));
            Assert.Equal(2, Get(Get(Row(session, 2), "Sample"), "Group"));
            Assert.False((bool)Get(session, "CanUndo"));
            Assert.True((bool)Get(session, "CanRedo"));

            Call(session, "Redo");
            Assert.Equal("S 2:1:2 | D 3:1:1,3:5:1 | S 2:2:1", Sections(session));
        }

        [Fact]
        public void DeletedSamplesAreRestoredByUndoAndSamplesMadeDynamicJoinTheDynamicSection()
        {
            var session = Session(Rack());

            Call(session, "DeleteSamples", new ArrayList { Row(session, 0) });
            Assert.Equal("D 3:1:1,3:2:1 | S 2:2:1", Sections(session));
            Call(session, "Undo");
            Assert.Equal("S 2:1:2 | D 3:1:1,3:2:1 | S 2:2:1", Sections(session));

            Call(session, "SetFixed", new ArrayList { Row(session, 3) }, false);
            Assert.Equal("S 2:1:2 | D 3:1:1,3:2:1,2:2:1", Sections(session));
        }

        [Fact]
        public void ALayoutWhoseGroupsAreNotContiguousIsNotSaved()
        {
            var session = Session(Rack());
            var standard2 = Get(Row(session, 3), "Sample");

            Call(session, "BeginEdit", standard2);
            standard2.GetType().GetProperty("Group").SetValue(standard2, 3);

            var refused = Assert.Throws<InvalidRackException>(() => Call(session, "Save"));
            Assert.Equal("Groups must be contiguous", refused.Message);
        }

        private const string Protocol =
            "<MatrixTransformAnalysis xmlns=\"http://www.normerex.com/matrixtransformanalysis\">" +
            "<Transforms><Transform Id=\"T1\"><Settings><StandardCurveFit Name=\"Fit\" /></Settings>" +
            "<ReportContent><Item Id=\"I7\" /></ReportContent></Transform></Transforms>" +
            "<TransformContent Id=\"TC1\"><Content ItemId=\"I7\" /></TransformContent></MatrixTransformAnalysis>";

        private static string Customization(bool showTitle) =>
            $"<ChartCustomization xmlns=\"http://www.normerex.com/ChartCustomizations\"><ShowTitle>{(showTitle ? "true" : "false")}</ShowTitle></ChartCustomization>";

        /// <summary>The customizations held by the transform's settings, as their ShowTitle values.</summary>
        private static string[] Customizations(string protocol)
        {
            var document = new XmlDocument();
            document.LoadXml(protocol);
            return document.GetElementsByTagName("ChartCustomization").Cast<XmlElement>().Select(c => c.ParentNode.LocalName + ":" + c.InnerText).ToArray();
        }

        [Fact]
        public void AChartsCustomizationIsWrittenIntoItsTransformsSettingsReplacedAndRemovedWhenCleared()
        {
            // A report chart of plate 1, part 2, shown from the transform content TC1's item I7 (the transform T1's report item).
            const string chartId = "Plate1TC1I7_Part2";
            var manager = new ReportChartManager(new DependencyContainer()) { CustomizationText = Customization(true) };

            var customized = manager.UpdateXmlTransformWithCustomization(Protocol, chartId);
            Assert.Equal(new[] { "StandardCurveFit:true" }, Customizations(customized));

            manager.CustomizationText = Customization(false);
            var changed = manager.UpdateXmlTransformWithCustomization(customized, chartId);
            Assert.Equal(new[] { "StandardCurveFit:false" }, Customizations(changed));

            manager.CustomizationText = string.Empty;
            Assert.Empty(Customizations(manager.UpdateXmlTransformWithCustomization(changed, chartId)));

            // A chart of no transform content leaves the protocol as it was.
            Assert.Equal(Protocol, manager.UpdateXmlTransformWithCustomization(Protocol, "Plate1TC9I7"));
        }

        [Fact]
        public void AnXyzWellIsShadedRowByRowBetweenTheScaleLimitsLeavingFlaggedPointsUnshaded()
        {
            var well = new Position3D<double>(new[]
            {
                new Point3D<double>(1, 1, 10), new Point3D<double>(2, 1, 20), new Point3D<double>(3, 1, 40),
                new Point3D<double>(1, 2, 30, flagged: true), Point3D<double>.CreateEmpty(2, 2),
            });

            var heatmap = new XYZHeatmapCellViewModel(well, 3, 10, 30);

            Assert.Equal(2, heatmap.Rows);
            Assert.Equal(new[] { "0,0:0", "0,1:0.5", "0,2:1", "1,0:-", "1,1:-" },
                heatmap.Cells.Select(c => $"{c.Row},{c.Column}:{(c.Shade.HasValue ? c.Shade.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : "-")}").ToArray());
        }
    }
}
