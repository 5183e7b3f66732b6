/*
 * Builds an XmlSchemaSet from a comma-separated list of schema sources, read either as manifest
 * resources of a named assembly or as files on disk. Both public loaders pass a stream factory to
 * one shared loop, which reads each source in turn and adds it to the set. Any failure along the
 * way throws away the partly built set, and an empty one is returned in its place.
 */
namespace NormeRex.Data.XmlValidation {
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Schema;

    public class XmlSchemaSetResolver {
        const char CommaChar = ',';
        const char ForwardSlashChar = '/';

        public XmlSchemaSet LoadFromAssemblyResources(string schemas) {
            try {
                return LoadSchema(schemas, EntryAssemblyNamedStreamProvider);
            } catch(Exception) {
                return new XmlSchemaSet();
            }
        }

        public XmlSchemaSet LoadFromFile(string filePath) {
            try {
                return LoadSchema(filePath, FileStreamProvider);                
            } catch(Exception) {
                return new XmlSchemaSet();
            }
        }

        XmlSchemaSet LoadSchema(string xmlSchemaSource, Func<string, Stream> streamProvider) {
            XmlSchemaSet result = new XmlSchemaSet();
            if(string.IsNullOrEmpty(xmlSchemaSource))
                return result;
            // Entries are not trimmed: "A/x.xsd, B/y.xsd" passes " B/y.xsd", with its leading
            // space, to the provider.
            string[] schemas = xmlSchemaSource.Split(CommaChar);
            for(int i = 0; i < schemas.Length; i++) {
                string schema = schemas[i];
                // Each stream is disposed as soon as its schema has been read.
                using(Stream stream = streamProvider(schema))
                    result.Add(XmlSchema.Read(stream, null));
            }
            return result;
        }

        Stream EntryAssemblyNamedStreamProvider(string manifestResourceFilePath) {
            Stream result = GetAssemblyStream(manifestResourceFilePath);
            if(result == null)
                throw new ArgumentException("Could not load manifest resource stream from entry assembly with name: " + manifestResourceFilePath);
            return result;
        }

        Stream FileStreamProvider(string filePath) {

            if(!File.Exists( filePath )) {
                throw new ArgumentException("Could not load file located at: " + filePath + ".");
            }
            return File.Open( filePath, FileMode.Open, FileAccess.Read);
        }

        Stream GetAssemblyStream(string manifestResourceFilePath) {
            // Expects exactly "AssemblyName/ResourceName". "Asm/a/b.xsd" splits into three parts
            // and returns null, which EntryAssemblyNamedStreamProvider turns into an
            // ArgumentException.
            string[] test = manifestResourceFilePath.Split(ForwardSlashChar);
            if(test.Length != 2)
                return null;

            return Assembly.Load(test.First()).GetManifestResourceStream(test.Last()); 
        }
    }
}
