namespace NormeRex.Tests
{
    using NormeRex.Data.Helpers;
    using NormeRex.Data.XmlValidation;
    using Xunit;

    /// <summary>
    /// The protocol XML editor's schema bundle (XmlSectionViewModel takes
    /// SchemaBundles.GetMtaSchemaBundle), loaded from the library's embedded schemas as the bundles are loaded
    /// (XmlSchemaSetResolver, as QualityControlGateway loads its bundle) and checked by XmlSchemaValidator.
    /// The XML editor's screen is WPF; its bundle is checked beneath it.
    /// </summary>
    public class SchemaBundlesTests
    {
        [Fact]
        public void ProtocolEditorBundle_LoadsAndChecksProtocolXml()
        {
            var schemas = new XmlSchemaSetResolver().LoadFromAssemblyResources(SchemaBundles.GetMtaSchemaBundle());
            Assert.Equal(13, schemas.Count);

            using (var validator = new XmlSchemaValidator(schemas))
            {
                const string ns = "http://www.normerex.com/matrixtransformanalysis";
                Assert.Empty(validator.Validate(
                    "<MatrixTransformAnalysis xmlns=\"" + ns + "\"><Raw /><Matrices /><Transforms /></MatrixTransformAnalysis>"));

                var errors = validator.Validate(
                    "<MatrixTransformAnalysis xmlns=\"" + ns + "\"><Transforms /><Raw /><Unknown /></MatrixTransformAnalysis>");
                Assert.NotEmpty(errors);
            }
        }
    }
}
