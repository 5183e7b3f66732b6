/*
 * Checks an assay XML string in four stages: well-formed XML, schema conformance of the parsed
 * document, deserialization into the assay model, and validation of each layout. Validate runs
 * them in that order and returns false at the first stage that produces a message. Later stages
 * can therefore rely on the earlier ones having passed, and the caller receives only that one
 * message. Each stage turns exceptions into message text instead of letting them escape; the
 * empty-input check is the exception.
 */
namespace NormeRex.Data
{
    using System;
    using System.Linq;
    using System.Xml;
    using NormeRex.Data;
    using NormeRex.Data.Layout;
    using NormeRex.Data.Xml;

    public class AssayXmlValidator
    {
        public bool Validate(string assayXml, out string errorMessage)
        {
            // Empty input throws as well, although the exception type names null.
            if (string.IsNullOrEmpty(assayXml))
            {
                throw new ArgumentNullException(nameof(assayXml));
            }

            // Parsing must come first because the schema check below needs the loaded document.
            errorMessage = ValidateXmlDocument(assayXml, out var xmlDocument);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return false;
            }

            errorMessage = ValidateXmlDocumentSchema(xmlDocument);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return false;
            }

            // The model is deserialized again from the original string, not from the already
            // parsed document.
            errorMessage = ValidateAssayXmlSerialization(assayXml, out var assay);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return false;
            }

            // A null assay from deserialization gives null layouts, which is reported as having no
            // layout information. On success, errorMessage ends up null.
            return ValidateAssayLayouts(assay?.Layouts, out errorMessage);
        }

        private string ValidateAssayXmlSerialization(string assayXml, out assay assay)
        {
            assay = default;
            var errorMessage = string.Empty;
            try
            {
                assay = ModelSerializer.DeserializeString<NormeRex.Data.Xml.assay>(assayXml);
            }
            catch (Exception ex)
            {
                errorMessage = string.Concat("Assay xml is not valid. ", ex.Message);
            }

            return errorMessage;
        }

        private string ValidateXmlDocument(string assayXml, out XmlDocument xmlDocument)
        {
            xmlDocument = default;
            var errorMessage = string.Empty;
            try
            {
                xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(assayXml);
            }
            catch (Exception ex)
            {
                errorMessage = string.Concat("Assay xml is not valid. ", ex.Message);
            }

            return errorMessage;
        }

        private string ValidateXmlDocumentSchema(XmlDocument xmlDocument)
        {
            if (XmlSchemaValidator.Validate(xmlDocument, out var errorMessage))
            {
                // Returns null on success. Validate tests with IsNullOrEmpty, so both null and
                // empty mean no error.
                return default;
            }

            return string.Concat(
                "The Assay xml has some unrecognized content. ",
                errorMessage);
        }

        private bool ValidateAssayLayouts(assayLayouts assayLayouts, out string errorMessage)
        {
            errorMessage = null;
            var anyLayouts = assayLayouts?.Items?.Any() ?? false;
            if (!anyLayouts)
            {
                errorMessage = "The Assay has no layout information available.";
                return false;
            }

            // Layouts are checked in index order, and the loop stops at the first failure.
            for (var i = 0; i < assayLayouts.Items.Length; i++)
            {
                if (!ValidateLayout(assayLayouts, i, out errorMessage))
                {
                    return false;
                }
            }

            return true;
        }

        private bool ValidateLayout(assayLayouts assayLayouts, int layoutIndex, out string errorMessage)
        {
            errorMessage = null;
            try
            {
                var userLayout = assayLayouts.GetUserLayout(layoutIndex);
                var layoutDetails = userLayout.ToLayoutDetails();
                var failedChecks = LayoutDetailsFiltration.ValidateLayout(layoutDetails, assayLayouts);
                if (failedChecks.Any())
                {
                    // The index is zero-based, so the first layout is reported as "Layout #0".
                    // Only the first failed check appears in the message.
                    errorMessage = $"Layout #{layoutIndex} has failed some validation checks: {failedChecks.First()}";
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception from fetching, converting or checking the layout is reported as an
                // invalid layout rather than thrown.
                errorMessage = string.Concat("The Assay has an invalid layout configuration. ", ex.Message);
                return false;
            }

            return true;
        }
    }
}
