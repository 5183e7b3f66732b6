/*
 * Checks XML strings against a schema set and collects schema errors and warnings as message
 * strings. The constructor connects the reader settings to a handler that appends to a shared
 * list. Validate clears that list, reads the whole document through a validating reader and
 * returns the list. Dispose detaches the handler.
 */
namespace NormeRex.Data.XmlValidation {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Xml.Schema;

    public class XmlSchemaValidator : IDisposable {
        readonly XmlSchemaSet _xmlSchemaSet;
        readonly XmlReaderSettings _xmlReaderSettings;

        readonly List<string> _validationErrors = new List<string>();


        public XmlSchemaValidator(XmlSchemaSet xmlSchemaSet) {
            _xmlSchemaSet = xmlSchemaSet;
            _xmlReaderSettings = new XmlReaderSettings {
                Schemas = XmlSchemaSet,
                ValidationType = ValidationType.Schema,
                ValidationFlags = XmlSchemaValidationFlags.ReportValidationWarnings
            };
            XmlReaderSettings.ValidationEventHandler += XmlReaderSettingsOnValidationEventHandler;
        }

        XmlSchemaSet XmlSchemaSet {
            get { return _xmlSchemaSet; }
        }

        XmlReaderSettings XmlReaderSettings {
            get {
                return _xmlReaderSettings;
            }
        }

        List<string> ValidationErrors {
            get { return _validationErrors; }
        }

        public IReadOnlyList<string> Validate(string xml) {
            // Each call returns the same list instance and clears it at the start of the next
            // call, so results must be copied before validating again.
            ValidationErrors.Clear();
            if(string.IsNullOrEmpty(xml)) {
                ValidationErrors.Add("The given xml is an empty string.");
                return ValidationErrors;            
            }
            // With XmlResolver set to null, the inner reader does not fetch external resources
            // such as DTDs or entities.
            using(XmlReader reader = XmlReader.Create( new XmlTextReader( new StringReader( xml)) { XmlResolver = null }, XmlReaderSettings)) {
                try {
                    // Reading to the end is what drives validation. Because a handler is attached,
                    // schema problems arrive as events instead of exceptions.
                    while(reader.Read()) {}
                } catch(XmlException e) {
                    ValidationErrors.Add("The Xml is not well formed: " + e.Message);
                }
                return ValidationErrors;
            }
        }

        void XmlReaderSettingsOnValidationEventHandler(object sender, ValidationEventArgs e) {
            ValidationErrors.Add(e.Message);
        }

        public void Dispose() {
            XmlReaderSettings.ValidationEventHandler -= XmlReaderSettingsOnValidationEventHandler;
        }
    }
}
