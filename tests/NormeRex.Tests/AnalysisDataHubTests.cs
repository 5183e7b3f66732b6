namespace NormeRex.Tests
{
    using System;
    using System.Reflection;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Analysis.Models;
    using Xunit;

    /// <summary>
    /// The Analysis program's pieces beneath the data hub: the sections read from a protocol's assay sections and the
    /// hub's sample table store.
    /// </summary>
    public class AnalysisDataHubTests
    {
        [Fact]
        public void DoseResponseSectionReadsTheTransformsOfTheProtocolsSection()
        {
            var xml = "<assaySection id=\"Transform\" customName=\"Potency\">"
                + "<DoseResponseCurves TransNum=\"2\" TransNums=\"2,3\" ShowSampleTypesSelector=\"true\"><Description>Curves</Description></DoseResponseCurves>"
                + "</assaySection>";
            var section = xml.DeserializeString<assaySection>();

            var doseSection = Create("ImportWizard.DoseResponseSection", section, section.DoseResponseCurves);

            Assert.Equal(assaySectionID.Transform, doseSection.Id);
            Assert.Equal("Potency", doseSection.CustomName);
            Assert.Equal(new[] { 2, 3 }, (int[])Read(doseSection, "TransNums"));
            Assert.Equal(2, (int)Read(doseSection, "TransNum"));
            Assert.True((bool)Read(doseSection, "ShowSampleTypesSelector"));
        }

        [Theory]
        [InlineData(null, true, "Layout (Racks)")]
        [InlineData(null, false, null)]
        [InlineData("Tubes", true, "Tubes")]
        public void RacksLayoutSectionIsNamedForRacksUnlessTheProtocolNamesIt(string customName, bool isRacks, string expected)
        {
            var section = new assaySection { id = assaySectionID.InputRack, customName = customName };

            var layoutSection = Create("ImportWizard.RacksLayoutSection", section, isRacks);

            Assert.Equal(expected, layoutSection.CustomName);
        }

        [Fact]
        public void SampleTableKeepsEachSpecimensFirstLengthAndAnsweringUnknownSpecimensEmpty()
        {
            var store = Activator.CreateInstance(typeof(ConfigSectionBase).Assembly.GetType("ImportWizard.SampleTableStore", true), true);
            var setData = store.GetType().GetMethod("SetData", new[] { typeof(string), typeof(string[]) });
            var record = store.GetType().GetProperty("Item");

            setData.Invoke(store, new object[] { "S1", new[] { "a", "b", "c", "d" } });
            setData.Invoke(store, new object[] { "S1", new[] { "x", "y" } });
            var known = (TableDataRecord)record.GetValue(store, new object[] { "S1" });
            var unknown = (TableDataRecord)record.GetValue(store, new object[] { "S2" });

            Assert.Equal(new[] { "x", "y", "", "" }, known.Data);
            Assert.Equal(0, unknown.NumRows);
            Assert.Equal("White", unknown.LayoutAssociatedColor);
            Assert.Equal("", unknown.LayoutAssociatedName);
        }

        static ConfigSectionBase Create(string typeName, params object[] args)
        {
            var type = typeof(ConfigSectionBase).Assembly.GetType(typeName, true);
            return (ConfigSectionBase)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
        }

        static object Read(object target, string property)
        {
            return target.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        }
    }
}
