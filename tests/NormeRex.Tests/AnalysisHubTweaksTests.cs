namespace NormeRex.Tests
{
    using System.Linq;
    using System.Xml.Linq;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using Xunit;

    /// <summary>
    /// The run details the Analysis program's data hub keeps: the run's choice for each tweak combo of
    /// the protocol and the run's assay and batch fields it gives the import methods as metadata, written in the run's
    /// user data and checked against AssayRunDetails.xsd as the model's schema check does.
    /// </summary>
    public class AnalysisHubTweaksTests
    {
        [Fact]
        public void RunTweakChoicesAndBatchFieldsAreSavedInRunDetailsTheSchemaAccepts()
        {
            var runDetails = new AssayRunDetails
            {
                Assay = new AssayRunDetailsAssay
                {
                    UserData = new AssayRunDetailsAssayUserData
                    {
                        Tweaks = new[] { new AssayRunDetailsAssayUserDataSource { Name = "Reader", Value = "Fast" } },
                        BatchCode = "B-7",
                        StudyCode = "S1"
                    }
                }
            };

            var xml = runDetails.SerializeToString();

            Assert.True(XmlSchemaValidator.Validate(XDocument.Parse(xml), out var error), error);
            var userData = xml.DeserializeString<AssayRunDetails>().Assay.UserData;
            Assert.Equal("Fast", userData.Tweaks.Single(t => t.Name == "Reader").Value);
            Assert.Equal("B-7", userData.BatchCode);
            Assert.Equal("S1", userData.StudyCode);
        }
    }
}
