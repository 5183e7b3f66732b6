namespace NormeRex.Tests
{
    using NormeRex.Desktop.Analysis.Helpers;
    using Xunit;

    /// <summary>
    /// The Analysis program's (028) data hub and what it stands on. The hub itself is not in yet (README, 028's data hub
    /// row); its configuration auditor (ConfigurationAuditor) is: when the protocol is saved it takes the matrix transform
    /// configuration out of the assay XML read at the snapshot and of the saved one, and writes their difference to the
    /// audit trail. The auditor resolves the security client, whose interface names WPF types, so the comparison it makes
    /// is run here as it makes it.
    /// </summary>
    public class AnalysisDataHubRunTests
    {
        private const string Assay = "<assay name=\"Elisa\"><PlugIn><MatrixTransformAnalysis xmlns=\"http://www.vendor.example/matrixtransformanalysis\" Title=\"{0}\"><Transform Id=\"T1\"><Input>Raw1</Input></Transform>{1}</MatrixTransformAnalysis></PlugIn></assay>";

        [Fact]
        public void TheAuditTrailEntryOfAProtocolSaveNamesTheChangedAndAddedSettings()
        {
            Assert.True(MatrixTransformXmlHelper.TryGetMatrixTransformXmlFromAssay(string.Format(Assay, "Blanked", ""), out string before));
            Assert.True(MatrixTransformXmlHelper.TryGetMatrixTransformXmlFromAssay(string.Format(Assay, "Normalized", "<Transform Id=\"T2\" />"), out string after));

            string entry = new XmlDifferenceHelper().GetXmlDiff(before, after).ToString();

            Assert.Equal(
                "Attribute Changed: /MatrixTransformAnalysis/@Title\r\nBefore: Title=\"Blanked\"\r\nAfter: Title=\"Normalized\"\r\n\r\n" +
                "Element or Value Added: /MatrixTransformAnalysis\r\nAfter: <Transform Id=\"T2\" xmlns=\"http://www.vendor.example/matrixtransformanalysis\" />",
                entry.Replace("\n", "\r\n").Replace("\r\r", "\r"));
        }

        [Fact]
        public void AnUnchangedConfigurationGivesNoAuditTrailEntry()
        {
            Assert.True(MatrixTransformXmlHelper.TryGetMatrixTransformXmlFromAssay(string.Format(Assay, "Blanked", ""), out string saved));

            Assert.Equal(string.Empty, new XmlDifferenceHelper().GetXmlDiff(saved, saved).ToString());
        }
    }
}
