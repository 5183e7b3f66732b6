/*
 * Validates XML documents against a schema set built from XSD files embedded in the assembly.
 * GetSchema reads the listed root schemas through GetSchemas, resolves their includes and imports
 * from the same resources through SchemaResourceResolver, and compiles the set anew on each call.
 * The two Validate overloads report the outcome as a bool with a message: the XDocument one
 * collects the message of a validation event, the XmlDocument one stops at the first error by
 * throwing and catching. Schema reading problems surface as XmlSchemaException.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using NormeRex.Data.Xml;

namespace NormeRex.Data
{
    public static partial class XmlSchemaValidator
    {
        /// <summary>
        /// These names become the embedded resources NormeRex.Data.XSD.&lt;name&gt;.xsd, which are
        /// read and added to the schema set in this order.
        /// </summary>
        private static readonly string[] _xsdSpecialResourceNames = { "NormeRex", "MatrixTransformAnalysis", "AssayRunDetails" };

        public static bool Validate(XDocument xDocument, out string errorMessage)
        {
            // Both overloads set errorMessage to null first, so it is null whenever true is
            // returned.
            errorMessage = null;

            string error = null;
            XmlSchemaSet schemas = GetSchema();
            XmlReaderSettings settings = new XmlReaderSettings
            {
                Schemas = schemas,
                ValidationType = ValidationType.Schema
            };
            settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            settings.ValidationEventHandler += (o, e) => error = e.Message;
            
            // Each validation event overwrites error, so when several problems occur only the last
            // message is reported.
            xDocument.Validate(schemas, (o, e) => error = e.Message);

            using (var reader = xDocument.CreateReader())
            {
                while (reader.Read()) { }
            }

            if (!string.IsNullOrEmpty(error))
            {
                errorMessage = error;
                return false;
            }

            return true;
        }

        private static XmlSchemaSet GetSchema()
        {
            var xmlResolver = new SchemaResourceResolver();

            // EnableUpaCheck off lets the compiled set accept content models that break the Unique
            // Particle Attribution rule.
            var schemaSet = new XmlSchemaSet()
            {
                XmlResolver = xmlResolver,
                CompilationSettings = { EnableUpaCheck = false }
            };

            // ThrowOnSchemaReadError throws on every event regardless of severity, so a schema
            // warning also fails the build of the set.
            schemaSet.ValidationEventHandler += ThrowOnSchemaReadError;

            foreach (var schema in GetSchemas()) schemaSet.Add(schema);

            schemaSet.Compile();

            return schemaSet;
        }

        public static bool Validate(XmlDocument xmlDocument, out string errorMessage)
        {
            errorMessage = null;
            try
            {
                xmlDocument.Schemas = GetSchema();
                // ThrowOnValidationError throws on the first error; the catch turns it, and any
                // schema loading exception, into errorMessage and false.
                xmlDocument.Validate(ThrowOnValidationError);
                return true;
            }
            catch (System.Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        private class SchemaResourceResolver : XmlResolver
        {
            /// <summary>
            /// Keyed by file name without extension, so the same name in different directories maps
            /// to one resource and one cached stream.
            /// </summary>
            private readonly Dictionary<string, object> _resolvedItemCache = new Dictionary<string, object>(); 

            public override object GetEntity(System.Uri absoluteUri, string role, System.Type ofObjectToReturn)
            {
                // For example, ".../Common.xsd" resolves to the resource
                // NormeRex.Data.XSD.Common.xsd.
                string resourceName = Path.GetFileNameWithoutExtension(absoluteUri.AbsolutePath);
                if (_resolvedItemCache.ContainsKey(resourceName)) return _resolvedItemCache[resourceName];
                Stream stream = GetEmbeddedXsdForName(resourceName);
                _resolvedItemCache[resourceName] = stream;
                return stream;
            }
        }

        [SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "It's a stream embedded in the executing assembly, that's just how it's done")]
        private static Stream GetEmbeddedXsdForName(string filename)
        {
            var resourceString = GetResourceString(filename);
            return typeof(XmlSchemaValidator).Assembly.GetManifestResourceStream(resourceString);
        }

        private static string GetResourceString(string xsdName)
        {
            var resourceString = $"NormeRex.Data.XSD.{xsdName}.xsd";

            return resourceString;
        }

        private static IEnumerable<XmlSchema> GetSchemas()
        {
            XmlSchema schema;
            foreach (var element in _xsdSpecialResourceNames)
            {
                var resourceName = GetResourceString(element);
                // Schemas are read lazily in array order, and each reader is disposed only after
                // the consumer asks for the next schema, since the yield sits inside the using
                // block.
                using (XmlTextReader reader = new XmlTextReader(typeof(XmlSchemaValidator).Assembly.GetManifestResourceStream(resourceName)))
                {
                    try
                    {
                        schema = XmlSchema.Read(reader, ThrowOnSchemaReadError);
                    }
                    catch (XmlException ex)
                    {
                        // Malformed XML in a resource is rethrown with the same prefix as schema
                        // read errors, so callers see one exception type.
                        throw new XmlSchemaException("Unable to read the XSD schema. " + ex.Message);
                    }
                    yield return schema;
                }
            }
        }

        internal static void ThrowOnSchemaReadError(object sender, ValidationEventArgs e)
        {
            throw new XmlSchemaException("Unable to read the XSD schema. " + e.Message);
        }

        /// <summary>
        /// Warnings pass without effect; only Error severity aborts validation.
        /// </summary>
        internal static void ThrowOnValidationError(object sender, ValidationEventArgs e)
        {
            if (e.Severity == XmlSeverityType.Error)
            {
                throw e.Exception; // throw the exception back to the Caller!
            }
        }
        /// <summary>
        /// Same rule as ThrowOnValidationError: only Error severity throws.
        /// </summary>
        internal static void ThrowOnValidationErrorSeverity(object sender, System.Xml.Schema.ValidationEventArgs e)
        {
            if (e.Severity == XmlSeverityType.Error)
            {
                throw e.Exception; // throw the exception back to the Caller!
            }
        }
    }
}
